/*
 * Two onboarding screens let the user pick a set point, one for being at home (shadow profile 1)
 * and one for sleep (shadow profile 3). They share the OnboardingTempScreen layout and the same
 * logic, differing only in profile id, title, progress share and next screen. OnCreateView loads
 * the unit preference, the profile's stored set point and its allowed range into fields.
 * setUIElements then binds the views and shows that value, and setUIEvents wires the buttons, so
 * it must run after the views are bound. Up and down step the value by one inside the range, the
 * unit buttons save the preference and reload everything, and Next writes the value to the profile
 * and moves on.
 */
using System.Collections.Generic;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using EcoManageAndroid.Activities;
using EcoManageLibs;
using EcoManageLibs.Backend;

namespace EcoManageAndroid.Fragments
{
    /// <summary>
    /// Home set point screen; its fields hold the working value from OnCreateView until Next is
    /// tapped, and nothing is written to the profile before that.
    /// </summary>
    public class DesiredTempHomeFragment : BaseFragment
    {
        private Button upButton;
        private Button downButton;
        private Button celsiusButton;
        private Button fahrenheitButton;
        private Button nextButton;
        private TextView textSetPoint;

        /// <summary>
        /// Inclusive limits for currentTemp, in the unit given by isCelsius, recomputed each time
        /// setProfileVariables runs.
        /// </summary>
        private int maxTemp;
        private int minTemp;
        /// <summary>
        /// Value shown and edited on screen; only the up and down handlers change it locally, and
        /// Next persists it.
        /// </summary>
        private int currentTemp;
        private bool isCelsius;

        private LinearLayout progressBar;
        private LinearLayout progressBarBackground;

        /// <summary>
        /// Creation method
        /// </summary>
        /// <returns></returns>
        public static DesiredTempHomeFragment NewInstance()
        {
            // An empty argument bundle is attached; the screen reads no arguments and takes its
            // data from Initializer's handlers.
            var fragment = new DesiredTempHomeFragment { Arguments = new Bundle() };
            return fragment;
        }

        /// <summary>
        /// Handles construction of the view
        /// </summary>
        /// <param name="inflater"></param>
        /// <param name="container"></param>
        /// <param name="savedInstanceState"></param>
        /// <returns></returns>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            // Profile values are loaded before the layout is inflated, so currentTemp and
            // isCelsius are already set when setUIElements writes the set point label.
            setProfileVariables();
            return inflater.Inflate(Resource.Layout.OnboardingTempScreen, null);
        }

        /// <summary>
        /// On Swipe down
        /// </summary>
        public override void handleSwipeDown() { }

        /// <summary>
        /// On swipe up
        /// </summary>
        public override void handleSwipeUp() { }

        /// <summary>
        /// Clears action bar
        /// </summary>
        protected override void clearActionBarEvents() { }

        /// <summary>
        /// Sets the UI Elements
        /// </summary>
        protected override void setUIElements()
        {
            Activity.FindViewById<TextView>(Resource.Id.TextTitle).Text = "What's your ideal\ntemperature when\nyou're at home?";
            textSetPoint = Activity.FindViewById<TextView>(Resource.Id.TextSetPoint);
            textSetPoint.Text = currentTemp + (isCelsius ? "°C" : "°F");
            upButton = Activity.FindViewById<Button>(Resource.Id.ButtonUp);
            downButton = Activity.FindViewById<Button>(Resource.Id.ButtonDown);
            fahrenheitButton = Activity.FindViewById<Button>(Resource.Id.ButtonFarenheit);
            celsiusButton = Activity.FindViewById<Button>(Resource.Id.ButtonCelsius);
            nextButton = Activity.FindViewById<Button>(Resource.Id.ButtonNext);

            progressBar = Activity.FindViewById<LinearLayout>(Resource.Id.ProgressBar);
            // Weights .125 and .875 sum to 1, so the filled bar takes one eighth of the progress
            // row and the background the other seven eighths.
            progressBar.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent, .125f);
            progressBarBackground = Activity.FindViewById<LinearLayout>(Resource.Id.ProgressBarBackground);
            progressBarBackground.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent, .875f);
        }

        /// <summary>
        /// Handles UI events
        /// </summary>
        protected override void setUIEvents()
        {
            // Each step handler checks the bound before changing the value, so these handlers
            // never move currentTemp past minTemp or maxTemp; a value that starts outside the
            // range can still move back toward it.
            upButton.Click += (b, d) =>
            {
                if (currentTemp + 1 <= maxTemp)
                {
                    currentTemp++;
                    textSetPoint.Text = currentTemp + (isCelsius ? "°C" : "°F");
                }
            };

            downButton.Click += (b, d) =>
            {
                if (currentTemp - 1 >= minTemp)
                {
                    currentTemp--;
                    textSetPoint.Text = currentTemp + (isCelsius ? "°C" : "°F");
                }
            };

            // Switching units stores the preference and re-reads the profile instead of converting
            // the shown number. Any steps taken with up and down are therefore replaced by the
            // stored set point, and the limits are recomputed for the new unit.
            fahrenheitButton.Click += (b, d) =>
            {
                Initializer.uipreferenceHandler.setBool("temp_units", false);
                setProfileVariables();
                textSetPoint.Text = currentTemp + "°F";
            };

            celsiusButton.Click += (b, d) =>
            {
				Initializer.uipreferenceHandler.setBool("temp_units", true);
                setProfileVariables();
                textSetPoint.Text = currentTemp + "°C";
            };

            nextButton.Click += (b, d) =>
            {
                // Profile 1 is the home profile loaded in setProfileVariables; the value is
                // written in whichever unit is on screen.
                Initializer.shadowProfileHandler.writeSetupTemp(1, currentTemp);
                // The count comes from calling with null instead of an id list. Activity is cast
                // to ConnectedActivity, so it must be one for either navigation branch to work.
                int count = Initializer.shadowProfileHandler.getShadowProfilesForSelectedRoom(null).Length;
                if (count > 1) //have away
                    ((ConnectedActivity)Activity).switchToFragment(DesiredTempAwayFragment.NewInstance());
                else //skip away setup
                    ((ConnectedActivity)Activity).switchToFragment(ComfortSetupFragment.NewInstance());
            };
        }

        /// <summary>
        /// Reads the unit preference and profile 1's set point and limits; the [0] lookup needs at
        /// least one matching profile. The handler's limits are treated as Fahrenheit. In Celsius
        /// mode they become (F - 32) * 5/9, and adding .5 before the int cast rounds them. For
        /// example, a minimum of 60 gives 15.56 + .5 = 16.06, stored as 16, and a maximum of 85
        /// gives 29.44 + .5 = 29.94, stored as 29.
        /// </summary>
        private void setProfileVariables()
        {
            isCelsius = Initializer.uipreferenceHandler.getBool("temp_units");
            var shadowProfile = Initializer.shadowProfileHandler.getShadowProfilesForSelectedRoom(new List<int> { 1 })[0];
            currentTemp = Initializer.shadowProfileHandler.getValueFromSetbackValue(SetbackValue.SetPoint, shadowProfile);
            minTemp = isCelsius ? (int)(.5555555555f * (Initializer.shadowProfileHandler.getMinMaxValuesForSetup(shadowProfile).min - 32f) + .5f) : Initializer.shadowProfileHandler.getMinMaxValuesForSetup(shadowProfile).min;
            maxTemp = isCelsius ? (int)(.5555555555f * (Initializer.shadowProfileHandler.getMinMaxValuesForSetup(shadowProfile).max - 32f) + .5f) : Initializer.shadowProfileHandler.getMinMaxValuesForSetup(shadowProfile).max;
        }
    }

    /// <summary>
    /// Sleep set point screen: the same flow as DesiredTempHomeFragment, but it reads and writes
    /// shadow profile 3 and always continues to comfort setup.
    /// </summary>
    public class DesiredTempSleepFragment : BaseFragment
    {
        private Button upButton;
        private Button downButton;
        private Button celsiusButton;
        private Button fahrenheitButton;
        private Button nextButton;
        private TextView textSetPoint;

        private int maxTemp;
        private int minTemp;
        private int currentTemp;
        private bool isCelsius;

        private LinearLayout progressBar;
        private LinearLayout progressBarBackground;

        /// <summary>
        /// Creation method
        /// </summary>
        /// <returns></returns>
        public static DesiredTempSleepFragment NewInstance()
        {
            var fragment = new DesiredTempSleepFragment { Arguments = new Bundle() };
            return fragment;
        }

        /// <summary>
        /// Handles construction of the view
        /// </summary>
        /// <param name="inflater"></param>
        /// <param name="container"></param>
        /// <param name="savedInstanceState"></param>
        /// <returns></returns>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            setProfileVariables();
            return inflater.Inflate(Resource.Layout.OnboardingTempScreen, null);
        }

        /// <summary>
        /// On Swipe down
        /// </summary>
        public override void handleSwipeDown() { }

        /// <summary>
        /// On swipe up
        /// </summary>
        public override void handleSwipeUp() { }

        /// <summary>
        /// Clears action bar
        /// </summary>
        protected override void clearActionBarEvents() { }

        /// <summary>
        /// Sets the UI Elements
        /// </summary>
        protected override void setUIElements()
        {
            Activity.FindViewById<TextView>(Resource.Id.TextTitle).Text = "What's your ideal\ntemperature when\nyou're at asleep?";
            textSetPoint = Activity.FindViewById<TextView>(Resource.Id.TextSetPoint);
            textSetPoint.Text = currentTemp + (isCelsius ? "°C" : "°F");
            upButton = Activity.FindViewById<Button>(Resource.Id.ButtonUp);
            downButton = Activity.FindViewById<Button>(Resource.Id.ButtonDown);
            fahrenheitButton = Activity.FindViewById<Button>(Resource.Id.ButtonFarenheit);
            celsiusButton = Activity.FindViewById<Button>(Resource.Id.ButtonCelsius);
            nextButton = Activity.FindViewById<Button>(Resource.Id.ButtonNext);

            progressBar = Activity.FindViewById<LinearLayout>(Resource.Id.ProgressBar);
            // Weights .375 and .625 fill three eighths of the progress row, further along than the
            // home screen's one eighth.
            progressBar.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent, .375f);
            progressBarBackground = Activity.FindViewById<LinearLayout>(Resource.Id.ProgressBarBackground);
            progressBarBackground.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent, .625f);
        }

        /// <summary>
        /// Handles UI events
        /// </summary>
        protected override void setUIEvents()
        {
            upButton.Click += (b, d) =>
            {
                if (currentTemp + 1 <= maxTemp)
                {
                    currentTemp++;
                    textSetPoint.Text = currentTemp + (isCelsius ? "°C" : "°F");
                }
            };

            downButton.Click += (b, d) =>
            {
                if (currentTemp - 1 >= minTemp)
                {
                    currentTemp--;
                    textSetPoint.Text = currentTemp + (isCelsius ? "°C" : "°F");
                }
            };

            fahrenheitButton.Click += (b, d) =>
            {
                Initializer.uipreferenceHandler.setBool("temp_units", false);
                setProfileVariables();
                textSetPoint.Text = currentTemp + "°F";
            };

            celsiusButton.Click += (b, d) =>
            {
				Initializer.uipreferenceHandler.setBool("temp_units", true);
                setProfileVariables();
                textSetPoint.Text = currentTemp + "°C";
            };

            nextButton.Click += (b, d) =>
            {
                // Profile 3 is written in the unit shown; there is no away branch here, so Next
                // always leads to comfort setup.
                Initializer.shadowProfileHandler.writeSetupTemp(3, currentTemp);
                ((ConnectedActivity)Activity).switchToFragment(ComfortSetupFragment.NewInstance());
            };
        }

        /// <summary>
        /// Same loading and Fahrenheit-to-Celsius limit conversion as the home screen's
        /// setProfileVariables, applied to profile 3; the lookup must return at least one profile.
        /// </summary>
        private void setProfileVariables()
        {
            isCelsius = Initializer.uipreferenceHandler.getBool("temp_units");
            var shadowProfile = Initializer.shadowProfileHandler.getShadowProfilesForSelectedRoom(new List<int> { 3 })[0];
            currentTemp = Initializer.shadowProfileHandler.getValueFromSetbackValue(SetbackValue.SetPoint, shadowProfile);
			minTemp = isCelsius ? (int)(.5555555555f * (Initializer.shadowProfileHandler.getMinMaxValuesForSetup(shadowProfile).min - 32f) + .5f) : Initializer.shadowProfileHandler.getMinMaxValuesForSetup(shadowProfile).min;
			maxTemp = isCelsius ? (int)(.5555555555f * (Initializer.shadowProfileHandler.getMinMaxValuesForSetup(shadowProfile).max - 32f) + .5f) : Initializer.shadowProfileHandler.getMinMaxValuesForSetup(shadowProfile).max;
        }
    }
}
