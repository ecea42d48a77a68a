/*
 * Handles the setup step that asks whether the app will control smart water. The Yes and No
 * buttons each store the answer in the "will_control_smart_water" preference and then move the
 * host ConnectedActivity on to GeoSetupFragment. setUIElements also sizes the setup progress bar
 * by layout weights to show how far through setup the user is. The other BaseFragment hooks do
 * nothing here.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using EcoManageAndroid.Activities;

namespace EcoManageAndroid.Fragments
{
    public class WaterSetupFragment : BaseFragment
    {
        Button positiveButton;
        Button negativeButton;
        LinearLayout progressBar;
        LinearLayout progressBarBackground;

        public static WaterSetupFragment NewInstance()
        {
            WaterSetupFragment fragment = new WaterSetupFragment { Arguments = new Bundle() };
            return fragment;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            return inflater.Inflate(Resource.Layout.WaterRadioButtons, null);
        }

        public override void handleSwipeDown()
        {
        }

        public override void handleSwipeUp()
        {
        }

        protected override void clearActionBarEvents()
        {
        }

        protected override void setUIElements()
        {
            positiveButton = Activity.FindViewById<Button>(Resource.Id.setup_yes);
            negativeButton = Activity.FindViewById<Button>(Resource.Id.setup_no);

            progressBar = Activity.FindViewById<LinearLayout>(Resource.Id.progress_bar_progress);
            // The two weights add up to 1, so the filled part takes 0.625 (five eighths) of the
            // bar's width and the background takes the remaining 0.375.
            progressBar.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent, 0.625f);

            progressBarBackground = Activity.FindViewById<LinearLayout>(Resource.Id.progress_bar_background);
            progressBarBackground.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent, 0.375f);
        }

        protected override void setUIEvents()
        {
            // Both buttons take the same path, and only the stored flag differs. The host activity
            // must be a ConnectedActivity for the switch to GeoSetupFragment.
            negativeButton.Click += delegate
            {
                EcoManageLibs.Initializer.uipreferenceHandler.setBool("will_control_smart_water", false);

                (Activity as ConnectedActivity).switchToFragment(GeoSetupFragment.NewInstance());
            };

            positiveButton.Click += delegate
            {
                EcoManageLibs.Initializer.uipreferenceHandler.setBool("will_control_smart_water", true);

                (Activity as ConnectedActivity).switchToFragment(GeoSetupFragment.NewInstance());
            };
        }
    }
}
