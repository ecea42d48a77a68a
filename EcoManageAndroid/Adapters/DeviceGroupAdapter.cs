/*
 * Flattens three device collections from the shared device view handler (thermostats, lights and
 * power outlets) into one list, with a heading row before each non-empty section. The constructor
 * takes a snapshot of the counts and works out where each heading sits. GetView maps a list
 * position back to either a heading or an index in the matching array, and it fetches the arrays
 * again on every call. The counts and the arrays must therefore keep the same lengths for the
 * adapter's lifetime, or a position will index past the end of an array.
 */
using System;
using Android.App;
using Android.Views;
using Android.Widget;
using AndroidLibs;
using EcoManageLibs;
using EcoManageLibs.Backend;
using Android.Content.Res;
using Android.Graphics;

namespace EcoManageAndroid.Adapters
{
	public class DeviceGroupAdapter : BaseAdapter
	{
		Activity context;

		int statCount;
		int switchCount;
        int outletCount;

		bool hasStats;
		bool hasSwitches;
        bool hasOutlets;

		/// <summary>
		/// Number of non-empty sections, which is also the number of heading rows; Count adds it to
		/// the device total.
		/// </summary>
		int sections;

        int switchTitlePosition;
        int outletTitlePosition;

		public int StatCount => statCount;

		public int SwitchCount => switchCount;

        public int OutletCount => outletCount;

		public bool HasStats => hasStats;

		public bool HasSwitches => hasSwitches;

        public bool HasOutlets => hasOutlets;

		public int SwitchTitlePosition => switchTitlePosition;

        public int OutletTitlePosition => outletTitlePosition;

		public DeviceGroupAdapter(Activity context)
		{
			this.context = context;

            statCount = Initializer.devicesViewHandler.getStats().Length;
            switchCount = Initializer.devicesViewHandler.getSwitches().Length;
            outletCount = Initializer.devicesViewHandler.getOutlets().Length;

			sections = 0;

			hasStats = statCount > 0;
            hasSwitches = switchCount > 0;
            hasOutlets = outletCount > 0;

			if (hasStats)
				sections++;
            if (hasSwitches)
				sections++;
            if (hasOutlets)
				sections++;

			// Example with 2 stats, 3 switches and 1 outlet: thermostat heading at 0, stats at
			// 1–2, lights heading at 2+1=3, switches at 4–6, power heading at 2+3+2=7, outlet at
			// 8, and Count is 9. With no stats, the lights heading is at 0 and the power heading
			// is at switchCount+1.
			switchTitlePosition = hasStats ? statCount + 1 : 0;
            outletTitlePosition = (hasStats && hasSwitches) ? statCount + switchCount + 2 : (hasStats) ? statCount + 1 : (hasSwitches) ? switchCount + 1 : 0;
		}

		/// <summary>
		/// One row per device plus one heading per non-empty section.
		/// </summary>
		public override int Count => statCount + switchCount + outletCount + sections;

		/// <summary>
		/// The position itself serves as both item and id; no device object is returned.
		/// </summary>
		public override Java.Lang.Object GetItem(int position) => position;

		public override long GetItemId(int position) => position;

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			View layout = null;
            

			// Whichever section comes first gets the header layout at position 0, and later
			// headings get the subtitle layout, which is why the lights and power branches check
			// position != 0.
			if (hasStats && position == 0)
			{
                layout = context.LayoutInflater.Inflate(Resource.Layout.deviceHeaderLayout, null);
                
                layout.FindViewById<TextView>(Resource.Id.nameTextView).Text = "Thermostats";
			}
            else if (hasSwitches && position == switchTitlePosition)
			{
				if (position != 0)
				{
                    layout = context.LayoutInflater.Inflate(Resource.Layout.deviceSubtitle, null);


                    layout.FindViewById<TextView>(Resource.Id.nameTextView).Text = "Lights";
				}
				else
				{
                    layout = context.LayoutInflater.Inflate(Resource.Layout.deviceHeaderLayout, null);
                    layout.FindViewById<TextView>(Resource.Id.nameTextView).Text = "Lights";
				}
			}
            else if (hasOutlets && position == outletTitlePosition)
            {
                if (position != 0)
                {
                    layout = context.LayoutInflater.Inflate(Resource.Layout.deviceSubtitle, null);
                    layout.FindViewById<TextView>(Resource.Id.nameTextView).Text = "Power";
                }
                else
                {
                    layout = context.LayoutInflater.Inflate(Resource.Layout.deviceHeaderLayout, null);
                    layout.FindViewById<TextView>(Resource.Id.nameTextView).Text = "Power";
                }
            }
			else
			{
                layout = context.LayoutInflater.Inflate(Resource.Layout.deviceDeviceListLayout, null);                
                var image = layout.FindViewById<ImageView>(Resource.Id.imageView);
				var title = layout.FindViewById<TextView>(Resource.Id.titleTextView);
				var value = layout.FindViewById<TextView>(Resource.Id.descriptionText);

				// With stats present, thermostat rows fill positions 1..statCount, so the array
				// index is position-1.
				if (hasStats && position <= statCount)
				{
					var stat = Initializer.devicesViewHandler.getStats()[position - 1];


                    image.SetBackgroundColor(Color.ParseColor("#DEF3BC"));
                    image.SetImageResource(Resource.Drawable.thermlist);
					title.Text = "Thermostat";
                    value.Text = stat;
				}
				else if (hasSwitches && position <= (switchCount + statCount + ((hasStats) ? 1 : 0)))
				{
                    var light = Initializer.devicesViewHandler.getSwitches()[position - 1 - ((hasStats) ? statCount + 1 : 0)];


                    image.SetBackgroundColor(Color.ParseColor("#FBEEC8"));
                    // Entries whose Type is Group get the group icon and label; all others are
                    // shown as single lights.
                    image.SetImageResource((light.Type == GroupType.Group) ? Resource.Drawable.lightgrplist : Resource.Drawable.lightlist);
					title.Text = (light.Type == GroupType.Group) ? "Light Group" : "Light";
					value.Text = light.Name;
				}
                else if (hasOutlets)
                {
                    // Everything after the light rows is an outlet, so both earlier blocks (items
                    // plus heading) are subtracted, e.g. position 8 → 8-1-3-4 = 0.
                    var outlet = Initializer.devicesViewHandler.getOutlets()[position - 1 - ((hasStats) ? statCount + 1 : 0) - ((hasSwitches) ? switchCount + 1 : 0)];


                    image.SetBackgroundColor(Color.ParseColor("#FEE4C8"));
                    image.SetImageResource((outlet.Type == GroupType.Group) ? Resource.Drawable.outgrplist : Resource.Drawable.outletlist);
                    title.Text = (outlet.Type == GroupType.Group) ? "Power Group" : "Power";
                    value.Text = outlet.Name;
                }
			}

			return layout;
		}
	}
}
