/*
 * Asks the user a yes/no question about geolocation, saves the answer as a boolean preference and
 * then moves the hosting activity on to pet setup. setUIElements looks up the two answer buttons
 * and the progress bar views, and setUIEvents attaches click handlers to those buttons. Swipes and
 * action bar clearing are no-ops on this screen.
 */
using Android.Widget;
using Android.OS;
using Android.Views;
using Android.App;
using EcoManageAndroid.Activities;
using EcoManageLibs;

namespace EcoManageAndroid.Fragments
{
    public class GeoSetupFragment : BaseFragment
    {
        // UI Elements
        private Button positiveButton;
        private Button negativeButton;

        /// <summary>
        /// The bar and its background share their parent's spare space by layout weight, which is
        /// set in setUIElements.
        /// </summary>
        private LinearLayout progressBar, progressBarBackground;

        public static GeoSetupFragment NewInstance()
        {
            var frag = new GeoSetupFragment { Arguments = new Bundle() };
            return frag;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            return inflater.Inflate(Resource.Layout.geosetup_fragment, null);
        }

        public override void handleSwipeDown() { }

        public override void handleSwipeUp() { }

        protected override void clearActionBarEvents() { }

        protected override void setUIElements()
        {
            // Views are found through the hosting Activity, not the inflated view, so they resolve
            // only once this fragment's layout is attached to the activity.
            positiveButton = Activity.FindViewById<Button>(Resource.Id.traditionalinfoyes);
            negativeButton = Activity.FindViewById<Button>(Resource.Id.traditionalinfono);

            progressBar = Activity.FindViewById<LinearLayout>(Resource.Id.progressBar);
            // With weights 3/4 and 1/4, spare space is split 3:1, so the filled bar shows 0.75 of
            // the progress track.
            progressBar.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent, (3f / 4f));
            progressBarBackground = Activity.FindViewById<LinearLayout>(Resource.Id.progressBarBackground);
            progressBarBackground.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent, (1f / 4f));
        }

        /// <summary>
        /// These handlers dereference the buttons assigned in setUIElements, so that method must
        /// run first or a NullReferenceException follows.
        /// </summary>
        protected override void setUIEvents()
        {
            negativeButton.Click += (b, d) =>
            {
                // Both answers lead to the same next screen; only the stored flag differs.
                onGeolocationChange(false);
                ((ConnectedActivity)Activity).switchToFragment(PetSetupFragment.NewInstance());
            };

            positiveButton.Click += (b, d) =>
            {
                onGeolocationChange(true);
                ((ConnectedActivity)Activity).switchToFragment(PetSetupFragment.NewInstance());
            };
        }

        /// <summary>
        /// Writes isOn under the "geolocation_checkbox" key of the shared preference handler.
        /// </summary>
        private void onGeolocationChange(bool isOn)
        {
            if (isOn)
            {
                Initializer.uipreferenceHandler.setBool("geolocation_checkbox", true);
            }
            else
            {
                Initializer.uipreferenceHandler.setBool("geolocation_checkbox", false);
            }
        }
    }
}
