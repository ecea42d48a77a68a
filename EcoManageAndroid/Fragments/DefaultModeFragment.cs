/*
 * Lists each device profile with the default thermostat mode it switches to, and lets the user
 * change that mode through a radio-button dialog. In OnCreate it passes itself to
 * Initializer.initializeSettingsHandler as an IUISettingsHandler, and it hooks a room picker on
 * MainActivity's builder that switches the current room and rebuilds the rows. Row clicks set the
 * shared selectedProfileName, whose index in ProfileNames getProfileSpinnerPosition reports, and
 * then hand the DefaultMode click to the shadow profile handler. When the edit dialog is
 * confirmed, the profile is saved and every row's mode text is refreshed in place.
 */
using System;

using Android.OS;
using Android.Views;
using EcoManageLibs.UIInterfaces;
using EcoManageLibs.Backend;
using Android.Widget;
using EcoManageLibs;
using AndroidLibs;
using System.Linq;
using CrossSQL.SQLTables;
using Android.Content;

namespace EcoManageAndroid.Fragments
{

	public class DefaultModeFragment : BaseFragment, IUISettingsHandler
	{
		public static DefaultModeFragment NewInstance()
		{
			var frag = new DefaultModeFragment { Arguments = new Bundle() };
			return frag;
		}

		LinearLayout bottomLine;
		LinearLayout linearLayoutScenes;
		LinearLayout scrollViewScenes;

		TextView[] values;

		string selectedProfileName;

		LinearLayout[] containers;

		bool isCelsius = false;

		TextView textViewToUpdate;

		public override void OnCreate(Bundle savedInstanceState)
		{
			Initializer.initializeSettingsHandler(this);
			base.OnCreate(savedInstanceState);
			isCelsius = Initializer.uipreferenceHandler.getBool("temp_units");

			// The picker items come from AllRooms in the same order, so e.Which is used directly
			// as the room index.
			MainActivity.builder.SetItems(Initializer.roomHandler.AllRooms.Select(r => r.RoomName).ToArray(), (sender, e) =>
			{
				onHomeOptionsChange(e.Which);
			});
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView(inflater, container, savedInstanceState);
			return inflater.Inflate(Resource.Layout.DefaultModeLayout, null);
		}

		public override void OnDestroy()
		{
			base.OnDestroy();
			// The title on MainActivity is shared, so it is hidden again when this fragment is
			// destroyed; onHomeOptionsChange sets its text.
			MainActivity.propTitle.Visibility = ViewStates.Gone;
		}

		protected override void setUIElements()
		{
			bottomLine = Activity.FindViewById<LinearLayout>(Resource.Id.bottomLine);
			linearLayoutScenes = Activity.FindViewById<LinearLayout>(Resource.Id.linearLayoutScenes);
			scrollViewScenes = Activity.FindViewById<LinearLayout>(Resource.Id.scrollViewScenes);
			changeProperty();
		}

		void changeProperty()
		{
			// The names are captured before the UI-thread block. values and containers are sized
			// to this count, and reloadCurrentProperty later walks values in the same order.
			var profileNames = Initializer.deviceHandler.ProfileNames.ToArray();
			Activity.RunOnUiThread(() =>
			{
				// Clears the old rows so that a room change does not stack duplicates.
				scrollViewScenes.RemoveAllViews();
				values = new TextView[profileNames.Length];
				containers = new LinearLayout[profileNames.Length];

				for (int i = 0; i < profileNames.Length; i++)
				{
					//row container
					LinearLayout container = new LinearLayout(Activity);
					container.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
					container.Orientation = Orientation.Vertical;
					//first row
					LinearLayout topRow = new LinearLayout(Activity);
					topRow.Orientation = Orientation.Horizontal;
					topRow.LayoutParameters = new TableLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, 1);
					TextView sceneTitle = new TextView(Activity);
					sceneTitle.LayoutParameters = new TableLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent, 2);
					sceneTitle.Gravity = GravityFlags.Left;
					sceneTitle.SetPadding((int)AndroidMethods.getDPValue(Context, 20), (int)AndroidMethods.getDPValue(Context, 10), 0, 0);
					sceneTitle.SetTextSize(Android.Util.ComplexUnitType.Sp, 16);
					sceneTitle.Text = profileNames[i] + " - Default Mode";
					sceneTitle.SetTextColor(Android.Graphics.Color.ParseColor("#555555"));
					topRow.AddView(sceneTitle);
					// Each row sets selectedProfileName before reading its profile, so after the
					// loop it holds the last profile's name.
					selectedProfileName = profileNames[i];
					setShadowProfileTable(0, false);
					var profile = Initializer.shadowProfileHandler.getProfileForSelectedRoom();
					// A missing profile falls back to a new ShadowProfiles, so the mode lookup
					// below still has an object to read.
					if (profile == null)
						profile = new ShadowProfiles();
					
					topRow.Click += (b, d) =>
					{
						// Recovers the profile name from the title. For example, "Home - Default
						// Mode" split on '-' gives "Home ", and the Substring drops the trailing
						// space to leave "Home".
						var splitClicked = sceneTitle.Text.Split('-');
						Console.WriteLine(splitClicked[0].Substring(0, splitClicked[0].Length - 1));
						selectedProfileName = splitClicked[0].Substring(0, splitClicked[0].Length - 1);
						setShadowProfileTable(0, false);
						// After the name is reselected, the DefaultMode click is passed to the
						// shadow profile handler.
						Initializer.shadowProfileHandler.handleShadowProfileRowClick(SetbackValue.DefaultMode);
					};
					//second row
					LinearLayout secondRow = new LinearLayout(Activity);
					secondRow.Orientation = Orientation.Horizontal;
					secondRow.LayoutParameters = new TableLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent, 1);
					TextView subTitle = new TextView(Activity);
					subTitle.LayoutParameters = new TableLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent, 1);
					subTitle.Gravity = GravityFlags.Left;
					subTitle.SetPadding((int)AndroidMethods.getDPValue(Context, 20), 0, 0, (int)AndroidMethods.getDPValue(Context, 10));
					subTitle.SetTextSize(Android.Util.ComplexUnitType.Sp, 16);
					subTitle.Text = "The mode (heat, cool, off, or auto) that\nyour thermostat will go to when\nit switches to the " + profileNames[i] + " Status.";
					subTitle.SetTextColor(Android.Graphics.Color.ParseColor("#AAAAAA"));

					TextView value = new TextView(Activity);
					value.LayoutParameters = new TableLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent, 5);
					value.Gravity = GravityFlags.Right;
					value.SetPadding(0, 0, (int)AndroidMethods.getDPValue(Context, 20), 0);
					value.SetTextSize(Android.Util.ComplexUnitType.Sp, 16);
					// The profile's DefaultMode value is used as an index into
					// deviceHandler.Modes, so it must lie within that array.
					value.Text = Initializer.deviceHandler.Modes[Initializer.shadowProfileHandler.getValueFromSetbackValue(SetbackValue.DefaultMode, profile)];
					value.SetTextColor(Android.Graphics.Color.ParseColor("#AAAAAA"));
					// Each row's value view is kept so reloadCurrentProperty can change its text
					// without rebuilding the rows.
					values[i] = value;
					secondRow.AddView(subTitle);
					secondRow.AddView(value);
					// Uses the same logic as the title row, so a click on either line of a profile
					// acts the same.
					secondRow.Click += (b, d) =>
					{
						var splitClicked = sceneTitle.Text.Split('-');
						Console.WriteLine(splitClicked[0].Substring(0, splitClicked[0].Length - 1));
						selectedProfileName = splitClicked[0].Substring(0, splitClicked[0].Length - 1);
						setShadowProfileTable(0, false);
						Initializer.shadowProfileHandler.handleShadowProfileRowClick(SetbackValue.DefaultMode);
					};

					LinearLayout divider = new LinearLayout(Activity);
					divider.LayoutParameters = new TableLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, 1, 1);
					divider.SetBackgroundColor(Android.Graphics.Color.ParseColor("#d9d9dc"));

					ImageView imageView = new ImageView(Activity);
					var size = (int)AndroidMethods.getDPValue(Activity, 10);
					imageView.LayoutParameters = new TableLayout.LayoutParams(size, size, 1);

					container.AddView(topRow);
					container.AddView(secondRow);
					container.AddView(divider);
					scrollViewScenes.AddView(container);
				}
			});

		}

		void resetTable()
		{
			foreach (var v in containers)
				v.Visibility = ViewStates.Gone;
		}

		/// <summary>
		/// Refreshes the mode text of the existing rows in place. ProfileNames must still have at
		/// least values.Length entries, in the order changeProperty used.
		/// </summary>
		void reloadCurrentProperty()
		{
			var profileNames = Initializer.deviceHandler.ProfileNames.ToArray();
			for (int i = 0; i < values.Length; i++)
			{
				selectedProfileName = profileNames[i];
				setShadowProfileTable(0, false);
				var profile = Initializer.shadowProfileHandler.getProfileForSelectedRoom();
				if (profile == null)
					profile = new ShadowProfiles();
				values[i].Text = Initializer.deviceHandler.Modes[Initializer.shadowProfileHandler.getValueFromSetbackValue(SetbackValue.DefaultMode, profile)];
			}

		}

		void showOrHideRoomSelection()
		{
			Activity.RunOnUiThread(() =>
			{
			});
		}

		protected override void setUIEvents()
		{
		}

		void handleShadowProfileLayoutSelected(SetbackValue setbackValue, TextView textView)
		{
			Initializer.shadowProfileHandler.handleShadowProfileRowClick(setbackValue);
			textViewToUpdate = textView;
		}

		void showSubmitIfNeeded()
		{
		}

		/// <summary>
		/// value is an index into AllRooms, as chosen in the room picker. The current room is
		/// switched and announced before the rows are rebuilt for it.
		/// </summary>
		void onHomeOptionsChange(int value)
		{
			RoomHandler.CurrentRoom = Initializer.roomHandler.AllRooms[value];
			Initializer.roomHandler.onRoomChanged(value);
			setShadowProfileTable(0, true);
			// Two-line title: the property name, then the room name followed by a down arrow.
			MainActivity.propTitle.Text = RoomHandler.CurrentRoom.PropertyName + "\n" + RoomHandler.CurrentRoom.RoomName + " ▼";
			changeProperty();
		}

		public void hideSubmit()
		{ 
			showSubmitIfNeeded();
		}

		public int getProfileSpinnerPosition()
		{
			// Yields -1 when selectedProfileName is not found in ProfileNames, as List.IndexOf
			// does.
			return Initializer.deviceHandler.ProfileNames.ToList().IndexOf(selectedProfileName);
		}

		/// <summary>
		/// Builds the edit dialog for one setting. DefaultMode gets one radio button per entry in
		/// Modes, and any other setting gets a seek bar from min to max. value holds the pending
		/// choice that the dialog callback writes back, and it starts at start.
		/// </summary>
		public void handleShadowProfileRowClick(ShadowProfiles profile, SetbackValue setbackValue, int min, int max,
												int value, int start, string title)
		{
			View view = null;
			if (setbackValue == SetbackValue.DefaultMode)
			{
				view = Activity.LayoutInflater.Inflate(Resource.Layout.FanStateLayout, null);
				RadioGroup radioGroup = view.FindViewById<RadioGroup>(Resource.Id.radioGroupFanState);
				AndroidMethods.setRadioButtons(Context, Initializer.deviceHandler.Modes, radioGroup);
				AndroidMethods.checkRadioButton(radioGroup, start);
				radioGroup.CheckedChange += (b, d) =>
				{
					// The index of the checked button becomes the new mode index.
					value = AndroidMethods.getRadioButtonIndex(radioGroup);
				};
				value = start;
				start -= min;
			}
			else
			{
				view = Activity.LayoutInflater.Inflate(Resource.Layout.SeekBarLayout, null);
				TextView seekText = view.FindViewById<TextView>(Resource.Id.textSeekText);
				SeekBar seek = view.FindViewById<SeekBar>(Resource.Id.seekBar);

				// Minutes-to-unoccupied settings are displayed multiplied by 5, so a stored 6
				// shows as 30.
				if (setbackValue == SetbackValue.DayTimeMinutesToUnoccupied || setbackValue == SetbackValue.NightTimeMinutesToUnoccupied)
					seekText.Text = (start * 5).ToString();
				else
					seekText.Text = start.ToString();
				
				value = start;
				start -= min;
				// The bar runs from 0 to max - min, with progress offset by min. With min 50, max
				// 90 and start 70, Max is 40 and Progress is 20, and moving to 25 gives value 75.
				seek.Max = max - min;
				seek.Progress = start;
				seek.ProgressChanged += delegate
				{
					value = seek.Progress + min;
					Activity.RunOnUiThread(() =>
					{
				if(setbackValue == SetbackValue.DayTimeMinutesToUnoccupied || setbackValue == SetbackValue.NightTimeMinutesToUnoccupied)
					seekText.Text = (value * 5).ToString();
						else if (setbackValue == SetbackValue.DefaultMode)
						{
							// Guards the Modes lookup so that the value cannot index past the
							// array.
							if (value < Initializer.deviceHandler.Modes.Length)
								seekText.Text = Initializer.deviceHandler.Modes[value];
						}
						else
							seekText.Text = value.ToString();
					});
				};
			}
			// The callback writes value into the profile, saves it through
			// CrossSQL.SQLActions.update, passes it to the shadow profile handler, and then
			// refreshes every row's text with reloadCurrentProperty.
			DialogBuilder.createDialog(Activity, title, "Cancel", "OK", view, null, (b, d) =>
			{
				// value holds the last radio or seek bar change, or start if nothing was moved.
				profile = Initializer.shadowProfileHandler.setProfileFromSetbackValue(setbackValue, profile, value);
				CrossSQL.SQLActions.update(profile);
				Initializer.shadowProfileHandler.updateShadowProfile(profile);
				setShadowProfileTable(0, true);
				reloadCurrentProperty();
			});
		}


		public void setShadowProfileTable(int selection = 0, bool setSpinners = true)
		{

			var profile = Initializer.shadowProfileHandler.getProfileForSelectedRoom();

		}

		public void setTypeDescription(string description)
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

		public void setSettingsRow(string title, string description, string key, object value)
		{
		}
	}
}
