/*
 * Lists rooms as selectable rows, each showing its property name above its room name. A null data
 * array is treated as an empty list.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using EcoManageLibs;
using Android.Graphics;
using CrossSQL.SQLTables;

namespace EcoManageAndroid.Adapters
{
	public class RoomAdapter : BaseAdapter<string>
	{
		Activity context;
		readonly KeyRoomPropertyData[] data;

        public RoomAdapter(Activity context, KeyRoomPropertyData[] data)
        {
            this.context = context;
            this.data = data;
        }

        public override string this[int position] => data == null ? "" : data[position].RoomName;

        public override int Count => data == null ? 0 : data.Length;

        public override long GetItemId(int position) => position;

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
            var view = convertView;

			// The recycled view is reused when one is given, and a layout is inflated only when it
			// is null. Text and colour are set on every call, so a reused view always shows the
			// current row.
			if (view == null) view = context.LayoutInflater.Inflate(Resource.Layout.roomSelectionLayout, null);

			TextView v = view.FindViewById<TextView>(Resource.Id.roomView);

            KeyRoomPropertyData r = data[position];

            v.Text = r.PropertyName + "\n" + r.RoomName;

            v.SetTextColor(Android.Graphics.Color.LightGray);

			return view;
		}
	}
}
