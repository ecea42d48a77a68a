/*
 * Runs the setup step that asks for the away temperature. The up and down buttons move a
 * whole-degree setpoint within the profile's setup range, the unit buttons switch between
 * Fahrenheit and Celsius, and Next saves the value and moves on. setProfileVariables loads the
 * setpoint and limits from the shadow profile selected with the list { 2 }. The same 2 is passed
 * to writeSetupTemp when saving.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using EcoManageLibs;
using EcoManageLibs.Backend;
using EcoManageAndroid.Activities;

namespace EcoManageAndroid.Fragments
{
	public class DesiredTempAwayFragment : BaseFragment
	{
		public static DesiredTempAwayFragment NewInstance()
		{
			var frag = new DesiredTempAwayFragment { Arguments = new Bundle() };
			return frag;
		}

		Button upButton;
		Button downButton;
		Button celsiusButton;
		Button fahrenheitButton;
		Button nextButton;
		TextView textSetPoint;

		int maxTemp;
		int minTemp;
		int currentTemp;
		bool isCelsius = false;

		LinearLayout progressBar;
		LinearLayout progressBarBackground;

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView(inflater, container, savedInstanceState);
			// Loads currentTemp and the limits before the view exists, because setUIElements
			// displays currentTemp straight away.
			setProfileVariables();
			return inflater.Inflate(Resource.Layout.DesiredTempAwayLayout, null);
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
			Activity.FindViewById<TextView>(Resource.Id.textMessage).Text = "What's your ideal\ntemperature when\nyou're at away?";
			textSetPoint = Activity.FindViewById<TextView>(Resource.Id.textSetPoint);
			textSetPoint.Text = currentTemp + (isCelsius ? "°C" : "°F");
			upButton = Activity.FindViewById<Button>(Resource.Id.upButton);
			downButton = Activity.FindViewById<Button>(Resource.Id.downButton);

			fahrenheitButton = Activity.FindViewById<Button>(Resource.Id.farenheitButton);
			celsiusButton = Activity.FindViewById<Button>(Resource.Id.celsiusButton);

			nextButton = Activity.FindViewById<Button>(Resource.Id.nextButton);

			progressBar = Activity.FindViewById<LinearLayout>(Resource.Id.progressBar);
			// The 0.25/0.75 weights fill a quarter of the progress bar for this step.
			progressBar.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent, .25f);
			progressBarBackground = Activity.FindViewById<LinearLayout>(Resource.Id.progressBarBackground);
			progressBarBackground.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent, .75f);
		}

		protected override void setUIEvents()
		{
			upButton.Click += (b, d) =>
			{
				// Steps by one degree and never passes maxTemp; with a max of 85, a press at 85 is
				// ignored.
				if ((currentTemp + 1) <= maxTemp)
				{
					currentTemp++;
					textSetPoint.Text = currentTemp + (isCelsius ? "°C" : "°F");
				}
			};
			downButton.Click += (b, d) =>
			{
				// Never goes below minTemp, so a press at the minimum leaves the value unchanged.
				if ((currentTemp - 1) >= minTemp)
				{
					currentTemp--;
					textSetPoint.Text = currentTemp + (isCelsius ? "°C" : "°F");
				}
			};
			// Changing units stores the preference and reloads the variables. The limits are
			// recomputed for the chosen unit and currentTemp is reread from the profile, which
			// drops any unsaved up or down changes.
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
				// Saves the value to the same profile it was loaded from. A room with more than
				// two shadow profiles goes next to the sleep temperature step; otherwise it goes
				// to the comfort step.
				Initializer.shadowProfileHandler.writeSetupTemp(2, currentTemp);
				if (Initializer.shadowProfileHandler.getShadowProfilesForSelectedRoom().Length > 2)
					((ConnectedActivity)Activity).switchToFragment(DesiredTempSleepFragment.NewInstance());
				else
					((ConnectedActivity)Activity).switchToFragment(ComfortSetupFragment.NewInstance());
			};
		}

		void setProfileVariables()
		{
			isCelsius = Initializer.uipreferenceHandler.getBool("temp_units");
			var profile = Initializer.shadowProfileHandler.getShadowProfilesForSelectedRoom(new System.Collections.Generic.List<int>() { 2 })[0];
			currentTemp = Initializer.shadowProfileHandler.getValueFromSetbackValue(SetbackValue.SetPoint, profile);
			// In Celsius the Fahrenheit limits are converted with 5/9 × (F − 32), and 0.5 is added
			// before the int cast to round. For example, 45°F becomes 7.22 + 0.5, giving 7, and
			// 85°F becomes 29.44 + 0.5, giving 29.
			minTemp = isCelsius ? (int)((5.0 / 9.0) * (Initializer.shadowProfileHandler.getMinMaxValuesForSetup(profile).min - 32) + 0.5) : Initializer.shadowProfileHandler.getMinMaxValuesForSetup(profile).min;
			maxTemp = isCelsius ? (int)((5.0 / 9.0) * (Initializer.shadowProfileHandler.getMinMaxValuesForSetup(profile).max - 32) + 0.5) : Initializer.shadowProfileHandler.getMinMaxValuesForSetup(profile).max;
		}
	}
}
