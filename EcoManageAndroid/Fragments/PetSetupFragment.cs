/*
 * Handles the pet question of the setup flow. It binds a yes button and a no button and sizes a
 * two-part progress bar. Either button stores the answer under has_large_pets and then sends it,
 * with the stored smart-water and comfort-level preferences, through MobilePropertyDataHandler. A
 * shared callback then either moves the hosting activity on to AllSetupControlFragment or shows an
 * error dialog, depending on the result it receives.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using EcoManageLibs;
using EcoManageLibs.Backend;
using System;


namespace EcoManageAndroid.Fragments
{
    public class PetSetupFragment : BaseFragment
    {
        private Button positiveButton;
        private Button negativeButton;
        /// <summary>
        /// These are the filled and empty segments of the progress bar. Their layout weights are
        /// set in setUIElements.
        /// </summary>
        private LinearLayout progressBar;
        private LinearLayout progressBarBackground;

        public static PetSetupFragment NewInstance()
        {
            var frag1 = new PetSetupFragment { Arguments = new Bundle() };
            return frag1;
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
                                         Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = inflater.Inflate(Resource.Layout.PetLayout, null);
            return view;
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
            
            positiveButton = Activity.FindViewById<Button>(Resource.Id.setup_pet_positive_button);
            negativeButton = Activity.FindViewById<Button>(Resource.Id.setup_pet_negative_button);
            progressBar =Activity.FindViewById<LinearLayout>(Resource.Id.setup_pet_filled_progress_bar);
            // Weights 0.875 and 0.125 split the parent's spare space 7 to 1 between the filled and
            // empty segments, so the bar reads as about seven eighths complete.
            progressBar.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent, .875f);
            progressBarBackground = Activity.FindViewById<LinearLayout>(Resource.Id.setup_pet_empty_progress_bar);
            progressBarBackground.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent, .125f);


        }

        protected override void setUIEvents()
        {
            // Both buttons pass this completion callback. A true argument advances to the next
            // fragment, and false keeps the user on this screen with an error dialog.
            Action<bool> finalizeSetup = (connectionSuccess =>
            {
                // Going forward casts the host to ConnectedActivity, so any other hosting activity
                // throws InvalidCastException here.
                if(connectionSuccess)
                {
                    ((EcoManageAndroid.Activities.ConnectedActivity)Activity).switchToFragment(AllSetupControlFragment.NewInstance());

                }
                else
                {
                    EcoManageLibs.Initializer.uidialogHandler.message("Error", "Sorry, something went wrong. Please wait a moment, and try again.", false, null);
                }
            });



            negativeButton.Click += (b, d) =>
            {
                // The answer is written before it is read back, so the value sent matches the
                // button pressed. The other two values are whatever the preference store already
                // holds.
                EcoManageLibs.Initializer.uipreferenceHandler.setBool("has_large_pets", false);
                MobilePropertyDataHandler.setMobileUserPreferences(Initializer.uipreferenceHandler.getBool("has_large_pets"),
                                                                    Initializer.uipreferenceHandler.getBool("will_control_smart_water"),
                                                                    Initializer.uipreferenceHandler.getInt("comfort_level"), finalizeSetup);
            };

            // This mirrors the negative handler, storing true instead of false before the same
            // send.
            positiveButton.Click += (b, d) =>
            {
                EcoManageLibs.Initializer.uipreferenceHandler.setBool("has_large_pets", true);
                MobilePropertyDataHandler.setMobileUserPreferences(Initializer.uipreferenceHandler.getBool("has_large_pets"),
                                                                    Initializer.uipreferenceHandler.getBool("will_control_smart_water"),
                                                                    Initializer.uipreferenceHandler.getInt("comfort_level"), finalizeSetup);
            };
        }
    }
}
