/*
 * Shows the schedule screen by inflating the Schedule layout as the fragment's view. NewInstance
 * is the factory that gives each fragment an empty argument bundle. The BaseFragment hooks for UI
 * elements, UI events, action bar cleanup and swipes are overridden here without any behaviour of
 * their own, so this screen adds no controls or handlers.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;

using CrossSQL;
using CrossSQL.SQLTables;

using EcoManageAndroid.Activities;
using EcoManageAndroid.Adapters;

using EcoManageLibs.UIInterfaces;
using EcoManageLibs.Backend;

namespace EcoManageAndroid.Fragments
{
    public class ScheduleFragment : BaseFragment
	{
        public static ScheduleFragment NewInstance()
        {
            var fragment = new ScheduleFragment { Arguments = new Bundle() };
            return fragment;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            // The layout is inflated with no parent, so the returned view is not attached to the
            // container passed in.
            return inflater.Inflate(Resource.Layout.Schedule, null);
        }

        protected override void setUIElements()
        {
        }

        protected override void setUIEvents()
        {
        }

        protected override void clearActionBarEvents()
        {
        }

        public override void handleSwipeDown()
        {
        }

        public override void handleSwipeUp()
        {

        }
    }
}
