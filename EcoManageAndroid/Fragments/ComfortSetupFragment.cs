/*
 * Runs one step of a setup sequence: it shows a comfort slider and a half-filled progress bar, and
 * when Next is pressed it saves the slider position as a 1-based comfort level and moves on.
 * setUIElements fills the fields that the handlers in setUIEvents use, so it has to run first. The
 * step that follows depends on whether the current property type is a water heater.
 */
using System;

using Android.OS;
using Android.Views;
using EcoManageAndroid.Activities;
using EcoManageLibs;
using EcoManageLibs.Backend;
using Android.Widget;
using AndroidLibs;
using CrossSQL.SQLTables;

namespace EcoManageAndroid.Fragments
{
	public class ComfortSetupFragment : BaseFragment
	{
		public static ComfortSetupFragment NewInstance()
		{
			var frag = new ComfortSetupFragment { Arguments = new Bundle() };
			return frag;
		}

		SeekBar comfortSlider;
		Button nextButton;

		LinearLayout progressBar;
		LinearLayout progressBarBackground;

		public override void handleSwipeDown()
		{
		}

		public override void handleSwipeUp()
		{
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			return inflater.Inflate(Resource.Layout.ComfortSetupLayout, null);
		}

		protected override void clearActionBarEvents()
		{
		}

		protected override void setUIElements()
		{
			comfortSlider = Activity.FindViewById<SeekBar>(Resource.Id.comfortSlider);
			nextButton = Activity.FindViewById<Button>(Resource.Id.nextButton);

			progressBar = Activity.FindViewById<LinearLayout>(Resource.Id.progressBar);
			// The filled bar and its background get equal weights of 0.5, so the filled share is
			// half; DesiredTempAwayFragment uses a 0.25/0.75 split instead.
			progressBar.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent, .50f);
			progressBarBackground = Activity.FindViewById<LinearLayout>(Resource.Id.progressBarBackground);
			progressBarBackground.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent, .50f);
		}

		protected override void setUIEvents()
		{
			comfortSlider.ProgressChanged += (b, d) =>
			{
				// Logs the level as it would be stored, since SeekBar progress starts at 0.
				Console.WriteLine(comfortSlider.Progress + 1);
			};
			nextButton.Click += (b, d) =>
			{
				// The stored level is Progress + 1, so progress 0 is saved as comfort_level 1.
				Initializer.uipreferenceHandler.setInt("comfort_level", comfortSlider.Progress + 1);
				// The property type is compared case-insensitively. A water heater goes to the
				// water setup step and any other type goes to the geo setup step.
				if (MobilePropertyDataHandler.getCurrentPropertyTypeString().ToLower().Equals("waterheater"))
				{
					((ConnectedActivity)Activity).switchToFragment(WaterSetupFragment.NewInstance());
				}
				else
					((ConnectedActivity)Activity).switchToFragment(GeoSetupFragment.NewInstance());
			};
		}
	}
}
