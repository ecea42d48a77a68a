using System;
using System.Collections.Generic;
using System.IO;
using Android;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidLibs;
using Xunit;

namespace EcoManage.Tests
{
    // AndroidLibs' own code on the stand-in phone.
    [Collection("App")]
    public class AndroidLibsTests
    {
        [Activity(MainLauncher = true)]
        public class TestActivity : Activity
        {
        }

        // A drag-and-drop list of Items; the activity is its listener, the adapter moves the dropped item.
        [Activity]
        public class DragActivity : Activity, DragNDropListView.OnItemDragNDropListener
        {
            public readonly List<string> Items = new List<string> { "a", "b", "c" }, Drops = new List<string>();

            protected override void OnCreate(Bundle savedInstanceState)
            {
                base.OnCreate(savedInstanceState);
                var list = new DragNDropListView(this);
                list.setDragNDropAdapter(new Rows(this));
                list.setOnItemDragNDropListener(this);
                SetContentView(list);
            }

            public void onItemDrag(DragNDropListView parent, View view, int position, long id) { }
            public void onItemDrop(DragNDropListView parent, View view, int startPosition, int endPosition, long id) => Drops.Add("listener " + startPosition + " " + endPosition);
        }

        class Rows : BaseAdapter<string>, DragNDropAdapter
        {
            readonly DragActivity activity;
            public Rows(DragActivity activity) { this.activity = activity; }

            public override int Count => activity.Items.Count;
            public override string this[int position] => activity.Items[position];
            public override long GetItemId(int position) => position;
            public override View GetView(int position, View convertView, ViewGroup parent) => new TextView(activity) { Text = activity.Items[position] };
            public int getDragHandler() => 0;
            public void onItemDrag(DragNDropListView parent, View view, int position, long id) { }

            public void onItemDrop(DragNDropListView parent, View view, int startPosition, int endPosition, long id)
            {
                activity.Drops.Add("adapter " + startPosition + " " + endPosition);
                var item = activity.Items[startPosition];
                activity.Items.RemoveAt(startPosition);
                activity.Items.Insert(endPosition, item);
            }
        }

        static Device Boot()
        {
            var device = new Device(Path.Combine(Path.GetTempPath(), "androidlibs-" + Guid.NewGuid()));
            device.Boot(typeof(AndroidLibsTests).Assembly);
            return device;
        }

        [Fact]
        public void MessageIsShownOnceUntilItsButtonIsPressed()
        {
            var device = Boot();
            const string text = "Please fill out all required fields.";
            AndroidMethods.message("Error", text, "OK", device.Activity);
            AndroidMethods.message("Error", text, "OK", device.Activity);
            device.Idle();
            Assert.Contains("message \"" + text + "\"", device.Screen());

            Assert.Equal("ok", device.Command("dialog OK"));
            Assert.DoesNotContain("dialog", device.Screen());

            AndroidMethods.message("Error", text, "OK", device.Activity);
            device.Idle();
            Assert.Contains("message \"" + text + "\"", device.Screen());
            device.Command("dialog OK");
        }

        [Fact]
        public void DraggedRowIsDroppedOnAnotherRow()
        {
            var device = Boot();
            device.Command("start DragActivity");
            var activity = (DragActivity)device.Activity;
            const string moved = "activity: DragActivity\n  [0] \"b\"\n  [1] \"c\"\n  [2] \"a\"";

            Assert.Equal("ok", device.Command("drag screen 0 2"));
            Assert.Equal(new[] { "listener 0 2", "adapter 0 2" }, activity.Drops);
            Assert.Equal(moved, device.Screen());

            Assert.Equal("ok", device.Command("drag screen 1 3"));
            Assert.Equal(2, activity.Drops.Count);
            Assert.Equal(moved, device.Screen());
        }
    }
}
