/*
 * Shows the vacation screen by inflating the Vacation layout as the fragment's view. NewInstance
 * gives each fragment an empty argument bundle. The BaseFragment hooks for UI elements, events,
 * action bar cleanup and swipes are overridden without any behaviour, so the screen has no
 * controls of its own.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;

using CrossSQL;

using ZalvaDor.JSONObjects;

using EcoManageLibs;

using EcoManageLibs.Backend;

using EcoManageAndroid.Activities;
using EcoManageAndroid.Adapters;

using EcoManageLibs.UIInterfaces;
using DialogFragment = Android.Support.V4.App.DialogFragment;
using FragmentManager = Android.Support.V4.App.FragmentManager;

namespace EcoManageAndroid.Fragments
{
    public class VacationFragment : BaseFragment
    {
        public static VacationFragment NewInstance()
        {
            var fragment = new VacationFragment { Arguments = new Bundle() };
            return fragment;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            // The layout is inflated with no parent, so it is not attached to the container passed
            // in.
            return inflater.Inflate(Resource.Layout.Vacation, null);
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
