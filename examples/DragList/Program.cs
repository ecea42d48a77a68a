// Example of AndroidLibs' drag-and-drop list: boots the stand-in phone on a small activity that shows a
// DragNDropListView of four items, then drags rows as a user would (long press, drag, drop) and prints the
// list after each drag: the first item to the third place, then a drop past the last row, which is ignored.
using System;
using System.Collections.Generic;
using System.IO;
using Android;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidLibs;

namespace DragList
{
    // The view ids the phone's commands name.
    public static class Resource
    {
        public static class Id
        {
            public const int list = 1;
        }
    }

    [Activity(MainLauncher = true)]
    public class MainActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            DragNDropListView list = new DragNDropListView(this) { Id = Resource.Id.list };
            list.setDragNDropAdapter(new ItemAdapter(this, new List<string> { "Apples", "Bread", "Cheese", "Dates" }));
            SetContentView(list);
        }
    }

    // Shows each item as a text row; a drop moves the item to its new place.
    class ItemAdapter : BaseAdapter<string>, DragNDropAdapter
    {
        readonly Context context;
        readonly List<string> items;

        public ItemAdapter(Context context, List<string> items) { this.context = context; this.items = items; }

        public override int Count => items.Count;
        public override string this[int position] => items[position];
        public override long GetItemId(int position) => position;
        public override View GetView(int position, View convertView, ViewGroup parent) => new TextView(context) { Text = items[position] };

        public int getDragHandler() => 0;
        public void onItemDrag(DragNDropListView parent, View view, int position, long id) { }

        public void onItemDrop(DragNDropListView parent, View view, int startPosition, int endPosition, long id)
        {
            string item = items[startPosition];
            items.RemoveAt(startPosition);
            items.Insert(endPosition, item);
        }
    }

    static class Program
    {
        static void Main()
        {
            Device phone = new Device(Path.Combine(Path.GetTempPath(), "draglist-phone"));
            phone.Boot(typeof(Program).Assembly);
            Console.WriteLine(phone.Screen());
            foreach (string command in new[] { "drag list 0 2", "drag list 1 4" })
            {
                Console.WriteLine("> " + command + ": " + phone.Command(command));
                Console.WriteLine(phone.Screen());
            }
        }
    }
}
