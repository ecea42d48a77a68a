/*
 * Shows the scenes screen. For each profile name known to the device handler, it builds a
 * collapsible section showing the desired set point of that profile's shadow profile for the
 * current room, and it also provides a room picker and an automate button. setUIElements wires the
 * views and calls changeProperty, which rebuilds every section on the UI thread. Expand state
 * survives rebuilds in a list keyed by profile index. The public handleShadowProfileRowClick shows
 * an edit dialog; pressing OK saves the profile to SQL, passes it to the shadow profile handler
 * and rebuilds the sections.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.Animation;
using Android.Content;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;


using EcoManageAndroid.Adapters;
using EcoManageLibs;
using EcoManageLibs.Backend;
using EcoManageLibs.UIInterfaces;

using static EcoManageAndroid.Activities.MainActivity;
using static AndroidLibs.AndroidMethods;
using static AndroidLibs.DialogBuilder;

using CrossSQL.SQLTables;
using CrossSQL;
using Android.Text;
using Java.Security.Cert;
using Android.Graphics;

namespace EcoManageAndroid.Fragments
{
	public class ScenesFragment : BaseFragment, IUISettingsHandler
	{
        LinearLayout bottomLine;
		LinearLayout layoutHome;
		TextView propertyName;
        
        LinearLayout linearLayoutScenes;
        LinearLayout scrollViewScenes;
        ScrollView scrollView;
        TextView[] values;
        string selectedProfileName;
        LinearLayout[] containers;
        Button automateButton;

        /// <summary>
        /// Read once in OnCreate and used only when a set point is saved from the dialog; the
        /// sections read the setting afresh on each rebuild.
        /// </summary>
        bool isCelsius;
        /// <summary>
        /// The set-point text view of the row tapped most recently.
        /// </summary>
        TextView textViewToUpdate;
        /// <summary>
        /// Visibility per profile index, kept across rebuilds. It grows on demand with Gone, so new
        /// sections start collapsed.
        /// </summary>
        private List<ViewStates> layoutViewStates = new List<ViewStates>();
        /// <summary>
        /// The set-point rows of the current build. It is cleared on each rebuild and used by
        /// heading clicks to collapse the other rows.
        /// </summary>
        private List<LinearLayout> expandableLayouts = new List<LinearLayout>();

        public static ScenesFragment NewInstance() => new ScenesFragment { Arguments = new Bundle() };

		public override void OnCreate(Bundle savedInstanceState)
		{
            // Registers this fragment as the settings handler before the base OnCreate runs.
            Initializer.initializeSettingsHandler(this);
            base.OnCreate(savedInstanceState);
            isCelsius = Initializer.uipreferenceHandler.getBool("temp_units");
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView(inflater, container, savedInstanceState);
			return inflater.Inflate(Resource.Layout.scenesFragment, null);
		}

        protected override void setUIElements()
        {
            bottomLine = Activity.FindViewById<LinearLayout>(Resource.Id.bottomLine);
            layoutHome = Activity.FindViewById<LinearLayout>(Resource.Id.layoutHome);
            propertyName = Activity.FindViewById<TextView>(Resource.Id.propertyName);
            propertyName.Text = RoomHandler.CurrentRoom.RoomName;

            layoutHome.Click += (b, d) =>
            {
                Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(Activity);
                // The dialog list is built from AllRooms in order, so e.Which is a direct index
                // into AllRooms for onHomeOptionsChange.
                alert.SetItems(Initializer.roomHandler.AllRooms.Select(r => r.RoomName).ToArray(), (s, e) => onHomeOptionsChange(e.Which));
                alert.Create();
                alert.Show();
            };

            linearLayoutScenes = Activity.FindViewById<LinearLayout>(Resource.Id.linearLayoutScenes);
            scrollViewScenes = Activity.FindViewById<LinearLayout>(Resource.Id.scrollViewScenes);
            scrollView = Activity.FindViewById<ScrollView>(Resource.Id.scrollView);

            automateButton = Activity.FindViewById<Button>(Resource.Id.automateButton);
            automateButton.Click += (b, d) =>
            {
                MainActivity.externalNavigation(6, 1);
            };

            showOrHideRoomSelection();
            setShadowProfileTable();

            // The room picker row is shown only when there is more than one room.
            if (Initializer.roomHandler.AllRooms.Select(r => r.RoomName).ToArray().Length > 1)
            {
                layoutHome.Visibility = ViewStates.Visible;
            }
            else
            {
                layoutHome.Visibility = ViewStates.Gone;
            }

            changeProperty();
		}

        void changeProperty(bool isDifferent = false)
        {
            // The rebuild goes through RunOnUiThread, so callers need not be on the UI thread.
            Activity.RunOnUiThread(() =>
            {
                if (scrollViewScenes != null)
                {
                    scrollViewScenes.RemoveAllViews();
                    linearLayoutScenes.Invalidate();
                }

                // Old rows are dropped here; the list is refilled below in the order the sections
                // are added.
                expandableLayouts.Clear();

                // With no profile names, the screen stays empty.
                if (Initializer.deviceHandler.ProfileNames == null ||
                    Initializer.deviceHandler.ProfileNames.Length < 1)
                    return;

                foreach (var name in Initializer.deviceHandler.ProfileNames)
                {
                    var profileContainer = new LinearLayout(Activity);
                    var transitioner = new LayoutTransition();
                    transitioner.EnableTransitionType(LayoutTransitionType.Disappearing);
                    profileContainer.LayoutTransition = transitioner;

                    profileContainer.Orientation = Orientation.Vertical;
                    profileContainer.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);

                    var profileNameText = new TextView(Activity);
                    profileNameText.LayoutParameters = new TableLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, (int)getDPValue(Context, 40));
                    profileNameText.Gravity = GravityFlags.Left | GravityFlags.CenterVertical;
                    profileNameText.SetTextSize(Android.Util.ComplexUnitType.Sp, 20);
                    profileNameText.SetPadding((int)getDPValue(Context, 20), 0, 0, 0);
                    profileNameText.Text = name;
                    profileNameText.SetTextColor(Color.ParseColor("#13A9CD"));
                    profileContainer.AddView(profileNameText);

                    // IndexOf returns the first match, so duplicate names share one index and one
                    // expand state. The handler receives index+1, e.g. the third name gives index
                    // 2 and the list {3}.
                    var index = Initializer.deviceHandler.ProfileNames.ToList().IndexOf(name);
                    var profiles = Initializer.shadowProfileHandler.getShadowProfilesForSelectedRoom(new List<int> { index + 1 });
                    // A name with no profile skips the AddView at the end, so its heading is not
                    // shown either.
                    if (profiles == null ||
                        profiles.Length < 1)
                        continue;

                    var profile = profiles[0];

                    var layout = new LinearLayout(Activity);
                    layout.Focusable = true;
                    layout.FocusableInTouchMode = true;
                    layout.Orientation = Orientation.Horizontal;
                    layout.LayoutTransition = transitioner;
                    layout.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, (int)getDPValue(Context, 40));
                    // Read per section, so the unit suffix follows the current preference.
                    var isCelsiusSetting = Initializer.uipreferenceHandler.getBool("temp_units");

                    var t = new TextView(Activity);
                    t.LayoutParameters = new TableLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent, 2.0f);
                    t.Gravity = GravityFlags.Left;
                    t.SetPadding((int)getDPValue(Context, 20), 0, 0, 0);
                    t.SetTextSize(Android.Util.ComplexUnitType.Sp, 20);
                    t.Text = "Desired Temp";

                    var sceneTemp = new TextView(Activity);
                    sceneTemp.LayoutParameters = new TableLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent, 2.0f);
                    sceneTemp.Gravity = GravityFlags.Right;
                    sceneTemp.SetPadding(0, 0, (int)getDPValue(Context, 20), 0);
                    sceneTemp.SetTextSize(Android.Util.ComplexUnitType.Sp, 20);
                    // The set point is shown as the handler returns it, with only a °C or °F
                    // suffix added.
                    sceneTemp.Text = Initializer.shadowProfileHandler.getValueFromSetbackValue(SetbackValue.SetPoint, profile).ToString() + (isCelsiusSetting ? "°C" : "°F");

                    layout.AddView(t);
                    layout.AddView(sceneTemp);

                    var separator = new LinearLayout(Activity);
                    separator.LayoutParameters = new TableLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, 1, 1.0f);
                    separator.SetBackgroundColor(Color.ParseColor("#d9d9dc"));

                    profileContainer.AddView(layout);
                    profileContainer.AddView(separator);

                    // Pads the list so index is valid, e.g. Count 1 and index 3 add three Gone
                    // entries.
                    while (layoutViewStates.Count <= index)
                    {
                        layoutViewStates.Add(ViewStates.Gone);
                    }
                    expandableLayouts.Add(layout);

                    // Restores the expand state from before the rebuild.
                    layout.Visibility = layoutViewStates[index];

                    layout.Click += (b, d) =>
                    {
                        // Stores the name for getProfileSpinnerPosition, asks the handler to start
                        // a set-point edit, and then records this row's text view.
                        selectedProfileName = profileNameText.Text;
                        setShadowProfileTable(0, false);
                        Initializer.shadowProfileHandler.handleShadowProfileRowClick(SetbackValue.SetPoint);
                        textViewToUpdate = sceneTemp;
                    };

                    profileNameText.Click += (b, d) =>
                    {
                        // Toggles this row, records only its state, and hides every other row, so
                        // at most one set-point row is open at a time.
                        layout.Visibility = layout.Visibility == ViewStates.Visible ? ViewStates.Gone : ViewStates.Visible;
                        for (int i = 0; i < layoutViewStates.Count; i++)
                        {
                            layoutViewStates[i] = i == index ? layout.Visibility : ViewStates.Gone;
                        }

                        for (int i = 0; i < expandableLayouts.Count; i++)
                        {
                            if (expandableLayouts[i] != layout)
                            {
                                expandableLayouts[i].Visibility = ViewStates.Gone;
                            }
                        }

                        if (layout.Visibility == ViewStates.Visible) {
                            layout.RequestFocus();
                        }
                    };

                    scrollViewScenes.AddView(profileContainer);
                }
            });
        }

        private void resetTable() {
			foreach (LinearLayout lin in containers)
            {
				lin.Visibility = ViewStates.Gone;
            }
        }

		void showOrHideRoomSelection()
		{
			Activity.RunOnUiThread(() =>
			{
				if (Initializer.roomHandler.AllRooms.Length > 1)
				{
					layoutHome.Visibility = ViewStates.Visible;
				}
				else
				{
					layoutHome.Visibility = ViewStates.Visible;
				}
			});
		}

		protected override void setUIEvents() { }

        void handleShadowProfileLayoutSelected(SetbackValue setbackValue, TextView textView)
        {
            Initializer.shadowProfileHandler.handleShadowProfileRowClick(setbackValue);
            textViewToUpdate = textView;
        }

        void showSubmitIfNeeded()
        {

        }

		void onHomeOptionsChange(int value)
		{
			// Sets the current room from the dialog index and notifies the room handler, then
			// refreshes the heading, the profile table and the sections.
			RoomHandler.CurrentRoom = Initializer.roomHandler.AllRooms[value];
			Initializer.roomHandler.onRoomChanged(value);
			propertyName.Text = RoomHandler.CurrentRoom.RoomName;

			setShadowProfileTable();
            changeProperty();
		}

        public void hideSubmit() => showSubmitIfNeeded();

        /// <summary>
        /// Index of the profile name tapped last, or -1 if no name was tapped or it is no longer in
        /// the list; 0 when there are no names.
        /// </summary>
        public int getProfileSpinnerPosition() => Initializer.deviceHandler.ProfileNames != null && Initializer.deviceHandler.ProfileNames.Length > 0 ? Initializer.deviceHandler.ProfileNames.ToList().IndexOf(selectedProfileName) : 0;

        /// <summary>
        /// value and start are parameters captured by the lambdas below. The control handlers write
        /// to value, so the OK callback sees the latest choice.
        /// </summary>
        public void handleShadowProfileRowClick(ShadowProfiles profile, SetbackValue setbackValue, int min, int max, int value, int start, string title)
        {
            View body = null;
            // DefaultMode uses one radio button per mode, with start as the checked index; value
            // follows the checked index.
            if (setbackValue == SetbackValue.DefaultMode)
            {
                body = Activity.LayoutInflater.Inflate(Resource.Layout.shadowCoolView, null);
                var radioGroup = body.FindViewById<RadioGroup>(Resource.Id.radioGroup);
                setRadioButtons(Activity, Initializer.deviceHandler.Modes, radioGroup);
                checkRadioButton(radioGroup, start);
                radioGroup.CheckedChange += (b, d) => value = getRadioButtonIndex(radioGroup);
                value = start;
                start -= min;
            }
            else
            {
                body = Activity.LayoutInflater.Inflate(Resource.Layout.shadowHeatView, null);
                var seekText = body.FindViewById<TextView>(Resource.Id.seekText);
                var seek = body.FindViewById<SeekBar>(Resource.Id.seek);

                if (setbackValue == SetbackValue.DayTimeMinutesToUnoccupied ||
                    setbackValue == SetbackValue.NightTimeMinutesToUnoccupied)
                {
                    // Minute fields are displayed as five times the stored step, e.g. start 6
                    // shows "30".
                    seekText.Text = (start * 5).ToString();
                }
                else
                {
                    seekText.Text = start.ToString();
                }

                value = start;

                // The seek bar runs from zero: min 60, max 80, start 72 give Max 20 and Progress
                // 12, and moving to 15 gives value 75.
                start -= min;

                seek.Max = max - min;
                seek.Progress = start;

                seek.ProgressChanged += (b, d) =>
                {
                    // value stays unscaled; the factor of five applies only to the text.
                    value = seek.Progress + min;
                    Activity.RunOnUiThread(() =>
                    {
                        if (setbackValue == SetbackValue.DayTimeMinutesToUnoccupied ||
                            setbackValue == SetbackValue.NightTimeMinutesToUnoccupied)
                        {
                            seekText.Text = (value * 5).ToString();
                        }
                        else if (setbackValue == SetbackValue.DefaultMode)
                        {

                            if (value < Initializer.deviceHandler.Modes.Length)
                                seekText.Text = Initializer.deviceHandler.Modes[value];
                        }
                        else
                        {
                            seekText.Text = value.ToString();
                        }
                    });
                };
            }

            createDialog(Activity, title, "Cancel", "OK", body, null, (b, a) =>
            {
                // A set point is passed through toFahrenheit when the Celsius preference was on at
                // OnCreate. The value then goes into the profile, is written with
                // SQLActions.update and passed to the handler, and the table and sections are
                // rebuilt to show it.
                if (isCelsius && setbackValue == SetbackValue.SetPoint)
                    value = ZalvaDor.Methods.toFahrenheit(value);
                profile = Initializer.shadowProfileHandler.setProfileFromSetbackValue(setbackValue, profile, value);
                SQLActions.update(profile);
                Initializer.shadowProfileHandler.updateShadowProfile(profile);

                setShadowProfileTable();
                changeProperty();
            });
        }

        /// <summary>
        /// Both parameters are ignored; every call just asks the handler for the selected room's
        /// profile.
        /// </summary>
        public void setShadowProfileTable(int selection = 0, bool setSpinners = true) => Initializer.shadowProfileHandler.getProfileForSelectedRoom();

        public void setTypeDescription(string description)
        {

        }

        protected override void clearActionBarEvents()
        {

        }

        /// <summary>
        /// Swipe gestures do nothing on this screen.
        /// </summary>
        public override void handleSwipeDown() { }

        public override void handleSwipeUp() { }

        public void setSettingsRow(string title, string description, string key, object value) { }
    }
}
