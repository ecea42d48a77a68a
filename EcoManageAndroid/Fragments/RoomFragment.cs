/*
 * Drives the room screen: a thermostat panel, a grid of light switches and a grid of power
 * outlets, switched by three tabs, plus pickers for room, thermostat and scene state. In OnCreate
 * the fragment registers itself with Initializer as both room handler and device handler, and its
 * display* members, which implement those two interfaces, are what update the screen. Each
 * display* member acts only while MainActivity.currentBaseFragment is a RoomFragment, and moves
 * its view changes onto the UI thread. Button and dialog clicks go the other way, sending requests
 * to deviceHandler or roomHandler. setUIElements must run before setUIEvents and the display
 * methods, since they all dereference the view fields it fills.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidLibs;
using CrossSQL;
using CrossSQL.SQLTables;
using EcoManageAndroid.Activities;
using EcoManageLibs;
using EcoManageLibs.Backend;
using EcoManageLibs.UIInterfaces;

namespace EcoManageAndroid.Fragments
{
    /// <summary>
    /// Implements both handler interfaces so one instance receives room and device updates;
    /// OnCreate hands this same instance to Initializer for both roles.
    /// </summary>
    public class RoomFragment : BaseFragment, IUIRoomHandler, IUIDeviceHandler
    {
        RelativeLayout mainLayout; //< reference to container layout
        TextView textTempType;  //< RESPONSIBLE FOR THERMOSTAT
        TextView textSetpoint;  //< RESPONSIBLE FOR THERMOSTAT
        TextView textCurrentTemp;   //< RESPONSIBLE FOR THERMOSTAT
        TextView textThermostat;    //< RESPONSIBLE FOR THERMOSTAT
        Button buttonTempUp;    //< RESPONSIBLE FOR THERMOSTAT
        Button buttonTempDown;  //< RESPONSIBLE FOR THERMOSTAT
        Button buttonHeat;  //< RESPONSIBLE FOR THERMOSTAT
        Button buttonCool;  //< RESPONSIBLE FOR THERMOSTAT
        Button buttonFan;   //< RESPONSIBLE FOR THERMOSTAT
        Button buttonOff;   //< RESPONSIBLE FOR THERMOSTAT
        LinearLayout linearLayoutHeat;  //< RESPONSIBLE FOR THERMOSTAT
        LinearLayout linearLayoutCool;  //< RESPONSIBLE FOR THERMOSTAT
        LinearLayout linearLayoutFan;   //< RESPONSIBLE FOR THERMOSTAT
        LinearLayout linearLayoutOff;   //< RESPONSIBLE FOR THERMOSTAT
        LinearLayout linearLayoutTemp;  ///< RESPONSIBLE FOR THERMOSTAT
        LinearLayout linearLayoutLights;    //< RESPONSIBLE FOR LIGHTS
        LinearLayout linearLayoutPower; //< RESPONSIBLE FOR POWER
        LinearLayout tempTab;   ///< RESPONSIBLE FOR THERMOSTAT
        LinearLayout lightsTab; //< RESPONSIBLE FOR LIGHTS
        LinearLayout powerTab;  //< RESPONSIBLE FOR POWER
        LinearLayout scrollViewLights;  //< RESPONSIBLE FOR CONTAINING LIGHT OBJECTS
        LinearLayout scrollViewPower;   //< RESPONSIBLE FOR CONTAINING POWER OBJECTS
        LinearLayout linearLayoutSpinners;  //< RESPONSIBLE FOR WHERE SPINNERS RESIDE
        FrameLayout graphLayout;    //< RESPONSIBLE FOR WHERE THE THERMOSTAT GRAPH RESIDES
        FrameLayout graphLayoutLights;  //< RESPONSIBLE FOR WHERE THE LIGHT GRAPH RESIDED
        FrameLayout graphLayoutPower;   //< RESPONSIBLE FOR WHERE THE POWER GRAPH RESIDES
        /// <summary>
        /// Set by displayCurrentMode to whether the reported mode is Off; while it is true the
        /// setpoint up and down buttons are removed with Gone.
        /// </summary>
        bool isOff = false; //< a toggle variable
        Spinner topSpinner; //< RESPONSIBLE FOR DEVICE PROFILE SELECTION (UNUSED)
        Spinner statSpinner;  //< RESPONSIBLE FOR STATS PROFILE SELECTION (UNUSED)
        /// <summary>
        /// Static, so one value is shared by every RoomFragment instance and can be read without
        /// one. displayAvailableTabs sets it true exactly when at least two of the three device
        /// categories exist, the same condition under which any tab is visible.
        /// </summary>
        public static bool isTitleControls = false; //< a flag responsible for checking if tabs are displaying.
        /// <summary>
        /// 0 is thermostat, 1 lights, 2 power, matching the tab clicks and setActiveTab. Because it
        /// starts at 0, a first setActiveTab(0) returns early, so the thermostat panel's initial
        /// look comes from the layout itself.
        /// </summary>
        int activeTab = 0;  //< the index of the active tab
        TextView roomSelector;  //< RESPONSIBLE FOR DISPLAYING HE CURRENT ROOM AND PROVIDING A CLICK EVENT TO CHANGE IT
        /// <summary>
        /// Read once from deviceHandler.getState() in OnCreate; the scene picker works from the
        /// state and states fields instead.
        /// </summary>
        int currentState;   //< the index of the current state
        /// <summary>
        /// Replaced by each displaySwitches call and read by the All Lights click at click time, so
        /// toggles made since the grid was built are taken into account.
        /// </summary>
        UISwitchObject[] lights = null; //< LIGHT OBJECTS
        /// <summary>
        /// Replaced by each displayOutlets call and read by the All Power click at click time, in
        /// the same way as lights.
        /// </summary>
        UIOutletObject[] outlets = null; //< POWER OBJECTS
        LinearLayout sceneSelector; //< RESPONSIBLE FOR DISPLAYING AND ACCESSING THE STATES
        ImageView sceneSelectorImage;   //< RESPONSIBLE FOR DISPLAYING STATE IMAGE
        TextView sceneSelectorText; //< RESPONSIBLE FOR DISPLAYING THE STATE STRING
        TextView sceneSelectorTextAlt;  //< RESPONSIBLE FOR DISPLAYING THE STATE STRING
        /// <summary>
        /// Filled by displayCurrentState and used as the scene picker's item list, so the tapped
        /// dialog position e.Which lines up with states[e.Which].
        /// </summary>
        string[] states = null; //< STRING ARRAY WITH STATE VALUES
        /// <summary>
        /// Dialog positions are zero-based and this value is one-based: picking the second entry
        /// sends setState(2), and displayCurrentState later reads states[2 - 1].
        /// </summary>
        int state = 1;  //< ONE-BASED INDEX OF THE STATE VALUE
        /// <summary>
        /// Registers this instance as both handlers before anything else on the screen uses them,
        /// then caches the device handler's current state in currentState.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Initializer.initializeRoomHandler(this);
            Initializer.initializeDeviceHandler(this);
            currentState = Initializer.deviceHandler.getState();
        }
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
        }
        /// <summary>
        /// Requests fresh room data each time the screen comes back. It then restyles
        /// MainActivity's shared action bar for this screen: white background, dark back arrow,
        /// empty title text in light blue, a visible edit button and a hidden top button.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            Initializer.roomHandler.getRoomData();
            MainActivity.topButton.Visibility = ViewStates.Gone;
            MainActivity.navEditButton.Visibility = ViewStates.Visible;
            MainActivity.title.Text = "";
            MainActivity.title.SetTextColor(Color.ParseColor("#6FDAF1"));
            MainActivity.customActionView.SetBackgroundColor(Color.White);
            MainActivity.SupportActionBar.SetBackgroundDrawable(new ColorDrawable(Color.White));
            MainActivity.SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.backblack);
            // Window.SetStatusBarColor exists only from Lollipop (API 21), so older devices keep
            // their current status bar colour.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                MainActivity.Window.SetStatusBarColor(Color.LightGray);
            }
            // An authenticated user whose did_compelte_setup preference is false is sent to
            // ConnectedActivity. The return skips the eSense check below, so this method starts at
            // most one of the two navigations.
            if (!Initializer.uipreferenceHandler.getBool("did_compelte_setup") && Initializer.uipreferenceHandler.getBool("is_authed"))
            {
                MainActivity.StartActivity(typeof(ConnectedActivity));
                return;
            }
            // Otherwise an authenticated user is sent on with externalNavigation(8), but only when
            // DeviceHandler.shouldDisplayEsenseView() is true and ESenseFragment.shouldReject is
            // false.
            if (Initializer.uipreferenceHandler.getBool("is_authed") && DeviceHandler.shouldDisplayEsenseView() && !ESenseFragment.shouldReject)
            {
                MainActivity.externalNavigation(8);
            }
        }
        /// <summary>
        /// The edit button belongs to MainActivity and outlives this fragment, so it is hidden here
        /// after OnResume made it visible.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            MainActivity.navEditButton.Visibility = ViewStates.Gone;
        }
        /// <summary>
        /// Every view is looked up through Activity.FindViewById, so the fragment_room views must
        /// already be in the activity's view hierarchy when this runs. It also hides MainActivity's
        /// top spinner and title view. setUIEvents and every display method dereference these
        /// fields, so this method has to run before them.
        /// </summary>
        protected override void setUIElements()
        {
            mainLayout = Activity.FindViewById<RelativeLayout>(Resource.Id.room_layout);
            textTempType = Activity.FindViewById<TextView>(Resource.Id.temp_type);
            textSetpoint = Activity.FindViewById<TextView>(Resource.Id.setpoint_temp);
            textCurrentTemp = Activity.FindViewById<TextView>(Resource.Id.current_temp);
            buttonTempUp = Activity.FindViewById<Button>(Resource.Id.button_set_temp_up);
            buttonTempDown = Activity.FindViewById<Button>(Resource.Id.button_set_temp_down);
            buttonHeat = Activity.FindViewById<Button>(Resource.Id.button_set_heat);
            buttonCool = Activity.FindViewById<Button>(Resource.Id.button_set_cool);
            buttonFan = Activity.FindViewById<Button>(Resource.Id.button_set_fan);
            buttonOff = Activity.FindViewById<Button>(Resource.Id.button_set_off);
            linearLayoutHeat = Activity.FindViewById<LinearLayout>(Resource.Id.linear_layout_heat);
            linearLayoutCool = Activity.FindViewById<LinearLayout>(Resource.Id.linear_layout_cool);
            linearLayoutFan = Activity.FindViewById<LinearLayout>(Resource.Id.linear_layout_fan);
            linearLayoutOff = Activity.FindViewById<LinearLayout>(Resource.Id.linear_layout_off);
            linearLayoutTemp = Activity.FindViewById<LinearLayout>(Resource.Id.temp_control_container);
            linearLayoutLights = Activity.FindViewById<LinearLayout>(Resource.Id.linearLayoutLights);
            linearLayoutPower = Activity.FindViewById<LinearLayout>(Resource.Id.linearLayoutPower);
            linearLayoutSpinners = Activity.FindViewById<LinearLayout>(Resource.Id.script_buttons_container);
            tempTab = Activity.FindViewById<LinearLayout>(Resource.Id.button_temp_menu);
            powerTab = Activity.FindViewById<LinearLayout>(Resource.Id.button_power_menu);
            lightsTab = Activity.FindViewById<LinearLayout>(Resource.Id.button_light_menu);
            scrollViewLights = Activity.FindViewById<LinearLayout>(Resource.Id.scroll_view_room_lights);
            scrollViewPower = Activity.FindViewById<LinearLayout>(Resource.Id.scroll_view_room_power);
            graphLayout = Activity.FindViewById<FrameLayout>(Resource.Id.linear_graph_layout);
            graphLayoutLights = Activity.FindViewById<FrameLayout>(Resource.Id.lights_graph_layout);
            graphLayoutPower = Activity.FindViewById<FrameLayout>(Resource.Id.power_graph_layout);
            MainActivity.topSpinner.Visibility = ViewStates.Gone;
            MainActivity.title.Visibility = ViewStates.Gone;
            textThermostat = Activity.FindViewById<TextView>(Resource.Id.select_thermostat);
            roomSelector = Activity.FindViewById<TextView>(Resource.Id.room_selector);
            sceneSelector = Activity.FindViewById<LinearLayout>(Resource.Id.scene_selector);
            sceneSelectorImage = Activity.FindViewById<ImageView>(Resource.Id.scene_selector_image);
            sceneSelectorText = Activity.FindViewById<TextView>(Resource.Id.scene_selector_text);
            sceneSelectorTextAlt = Activity.FindViewById<TextView>(Resource.Id.scene_selector_text_alt);
        }

        /// <summary>
        /// Lays out the mode bar from deviceHandler.getFanSpeeds(). With more than one fan speed,
        /// all four mode cells show and heat, cool and off are 64dp wide. With one speed or none,
        /// the fan cell is removed with Gone, so it takes no space, and the other three widen to
        /// 86dp. This method never sets the fan cell's own width. displayCurrentState calls it on
        /// every state report.
        /// </summary>
        void drawModeBarItems()
        {
            if (Initializer.deviceHandler.getFanSpeeds() > 1)
            {
                linearLayoutHeat.Visibility = ViewStates.Visible;
                linearLayoutCool.Visibility = ViewStates.Visible;
                linearLayoutFan.Visibility = ViewStates.Visible;
                linearLayoutOff.Visibility = ViewStates.Visible;


                // The float returned by getDPValue is truncated by the int cast before it becomes
                // the layout width.
                linearLayoutHeat.LayoutParameters.Width = (int)AndroidMethods.getDPValue(Context, 64);
                linearLayoutCool.LayoutParameters.Width = (int)AndroidMethods.getDPValue(Context, 64);
                linearLayoutOff.LayoutParameters.Width = (int)AndroidMethods.getDPValue(Context, 64);
            }
            else
            {
                linearLayoutHeat.Visibility = ViewStates.Visible;
                linearLayoutCool.Visibility = ViewStates.Visible;
                linearLayoutFan.Visibility = ViewStates.Gone;
                linearLayoutOff.Visibility = ViewStates.Visible;

                linearLayoutHeat.LayoutParameters.Width = (int)AndroidMethods.getDPValue(Context, 86);
                linearLayoutCool.LayoutParameters.Width = (int)AndroidMethods.getDPValue(Context, 86);
                linearLayoutOff.LayoutParameters.Width = (int)AndroidMethods.getDPValue(Context, 86);

            }
        }
        /// <summary>
        /// Attaches every click handler. Each handler only sends a request to deviceHandler or
        /// roomHandler. Setpoint text, mode highlight and fan icon are not changed here; only the
        /// display callbacks change them. Handlers are added with +=, so a second call would attach
        /// a second copy of each one.
        /// </summary>
        protected override void setUIEvents()
        {
            // true raises and false lowers the setpoint; the step and the resulting value are
            // decided inside the device handler, not here.
            buttonTempUp.Click += (b, d) =>
            {
                Initializer.deviceHandler.changeSetpoint(true);
            };
            buttonTempDown.Click += (b, d) => {
                Initializer.deviceHandler.changeSetpoint(false);
            };
            // Heat, cool and off clicks only send setMode; the highlighted cell moves when
            // displayCurrentMode is called with the new mode.
            buttonHeat.Click += (b, d) =>
            {
                Initializer.deviceHandler.setMode(Mode.Heat);
            };
            buttonCool.Click += (b, d) =>
            {
                Initializer.deviceHandler.setMode(Mode.Cool);
            };
            // The fan click passes no speed, so choosing the next speed is left to setFanSpeed;
            // only displayFanSpeed changes the button's icon.
            buttonFan.Click += (b, d) =>
            {
                Initializer.deviceHandler.setFanSpeed();
            };
            buttonOff.Click += (b, d) =>
            {
                Initializer.deviceHandler.setMode(Mode.Off);
            };
            // Clicking the tab that is already active does nothing, because setActiveTab returns
            // early when the index equals activeTab.
            tempTab.Click += (b, d) =>
            {
                setActiveTab(0);
            };
            lightsTab.Click += (b, d) =>
            {
                setActiveTab(1);
            };
            powerTab.Click += (b, d) =>
            {
                setActiveTab(2);
            };
            // navEditButton lives on MainActivity, so a named method is used instead of a lambda.
            // That lets clearActionBarEvents remove exactly this subscription, which a lambda
            // would not allow.
            MainActivity.navEditButton.Click += onEditButtonClicked; /** TOP RIGHT CLICK/EDIT BUTTON */
            // Touches anywhere on the room layout are passed to MainActivity's swipe handler.
            mainLayout.Touch += MainActivity.handleSwipeUpDown;
            roomSelector.Click += (b, d) =>
            {
                // Lists every room by RoomName in AllRooms order, so the tapped position e.Which
                // is that room's index in AllRooms and is handed to onRoomChanged unchanged.
                AlertDialog.Builder alert = new AlertDialog.Builder(Activity);
                alert.SetItems(Initializer.roomHandler.AllRooms.Select(r => r.RoomName).ToArray(), delegate (object sender, Android.Content.DialogClickEventArgs e) {
                    Initializer.roomHandler.onRoomChanged(e.Which); // CHANGE CURRENT ROOM
                    // Rebuilt from RoomHandler.CurrentRoom after onRoomChanged returns, in the
                    // same form displayRoomData uses: property name, line break, room name and a ▼
                    // marker.
                    roomSelector.Text = RoomHandler.CurrentRoom.PropertyName + "\n" + RoomHandler.CurrentRoom.RoomName + " ▼";
                });
                alert.Create();
                alert.Show();
            };
            textThermostat.Click += (b, d) => {
                AlertDialog.Builder alert = new AlertDialog.Builder(Activity);
                // Items come straight from ThermostatNames, so e.Which indexes that array and is
                // also the index passed to onSelectedThermostatChange.
                alert.SetItems(Initializer.deviceHandler.ThermostatNames, delegate (object sender, Android.Content.DialogClickEventArgs e) {
                    Initializer.deviceHandler.onSelectedThermostatChange(e.Which);
                    // This label uses the raw ThermostatNames entry. displayAvailableThermostats
                    // instead builds it from the current thermostat's Room and any
                    // ThermostatNameOverride row, so the two texts can differ until that method
                    // runs again.
                    textThermostat.Text = Initializer.deviceHandler.ThermostatNames[e.Which] + " ▼";
                });
                alert.Create();
                alert.Show();
            };
            // Unlike the room and thermostat pickers' handlers, this one updates the scene label
            // and icon immediately from the tapped entry, without waiting for displayCurrentState.
            sceneSelector.Click += (b, d) => {
                AlertDialog.Builder alert = new AlertDialog.Builder(Activity);
                // states is the array last passed to displayCurrentState, so the dialog offers
                // whatever labels the device handler reported most recently.
                alert.SetItems(states, delegate (object sender, Android.Content.DialogClickEventArgs e) {
                    // e.Which is zero-based and setState takes the one-based value, so tapping the
                    // first entry sends 1.
                    Initializer.deviceHandler.setState(e.Which + 1); // CHANGE STATE
                    // The icon is picked by a case-insensitive substring test in fixed order:
                    // home, away, sleep, vacation, and the first match wins. For example, "Away
                    // From Home" contains "home" and gets the home icon. A label matching none
                    // hides the icon and main text and shows the label in sceneSelectorTextAlt.
                    // displayCurrentState repeats these rules, so a change here must be made there
                    // too.
                    if (states[e.Which].ToLower().Contains("home"))
                    {
                        sceneSelectorImage.Visibility = ViewStates.Visible;
                        sceneSelectorText.Visibility = ViewStates.Visible;
                        sceneSelectorTextAlt.Visibility = ViewStates.Gone;
                        sceneSelectorText.Text = states[e.Which];
                        sceneSelectorImage.SetImageResource(Resource.Drawable.stateHome);
                    } else if(states[e.Which].ToLower().Contains("away"))
                    {
                        sceneSelectorImage.Visibility = ViewStates.Visible;
                        sceneSelectorText.Visibility = ViewStates.Visible;
                        sceneSelectorTextAlt.Visibility = ViewStates.Gone;
                        sceneSelectorText.Text = states[e.Which];
                        sceneSelectorImage.SetImageResource(Resource.Drawable.stateAway);
                    }else if (states[e.Which].ToLower().Contains("sleep"))
                    {
                        sceneSelectorImage.Visibility = ViewStates.Visible;
                        sceneSelectorText.Visibility = ViewStates.Visible;
                        sceneSelectorTextAlt.Visibility = ViewStates.Gone;
                        sceneSelectorText.Text = states[e.Which];
                        sceneSelectorImage.SetImageResource(Resource.Drawable.stateSleep);
                    }else if(states[e.Which].ToLower().Contains("vacation"))
                    {
                        sceneSelectorImage.Visibility = ViewStates.Visible;
                        sceneSelectorText.Visibility = ViewStates.Visible;
                        sceneSelectorTextAlt.Visibility = ViewStates.Gone;
                        sceneSelectorText.Text = states[e.Which];
                        sceneSelectorImage.SetImageResource(Resource.Drawable.stateVacation);
                    }
                    else
                    {
                        sceneSelectorImage.Visibility = ViewStates.Gone;
                        sceneSelectorText.Visibility = ViewStates.Gone;
                        sceneSelectorTextAlt.Visibility = ViewStates.Visible;
                        sceneSelectorTextAlt.Text = states[e.Which];
                    }
                });
                alert.Create();
                alert.Show();
            };
        }
        /// <summary>
        /// Removes the navEditButton subscription made in setUIEvents. Without this, the shared
        /// button keeps this fragment's handler, and another setUIEvents call would add a second
        /// one, so one tap would navigate twice.
        /// </summary>
        protected override void clearActionBarEvents()
        {
            MainActivity.navEditButton.Click -= onEditButtonClicked;
        }
        /// <summary>
        /// Both swipe overrides are empty, so a swipe reported to this fragment through them has no
        /// effect.
        /// </summary>
        public override void handleSwipeDown() { }
        public override void handleSwipeUp() { }
        private void onRoomSpinnerChange(object sender, EventArgs e) { //unused
        }

        private void onTopSpinnerProfileChange(object sender, EventArgs e) { //unused
        }
        /// <summary>
        /// Runs the navigation through Activity.RunOnUiThread, so externalNavigation(3) happens on
        /// the UI thread whichever thread raised the event.
        /// </summary>
        void onEditButtonClicked(object sender, EventArgs e)
        {
            Activity.RunOnUiThread(() =>
            {
                MainActivity.externalNavigation(3);
            });
        }
        /// <summary>
        /// Creates the fragment with an empty argument Bundle; the room it shows is taken from
        /// RoomHandler.CurrentRoom, not from arguments.
        /// </summary>
        public static RoomFragment NewInstance()
        {
            return new RoomFragment
            {
                Arguments = new Bundle()
            };

        }
        /// <summary>
        /// Inflates fragment_room with a null root, so the layout root's layout_ attributes are not
        /// resolved against container and the view is not attached here; the returned view is what
        /// the fragment displays.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            return inflater.Inflate(Resource.Layout.fragment_room, null);
        }
        /// <summary>
        /// Ignores a request for the tab already shown and any index outside 0 to 2. Otherwise it
        /// records the tab, gives only that tab the active background, stops the device data stream
        /// and shows the matching panel. The thermostat tab shows the scene selector, and the
        /// lights and power tabs hide it.
        /// </summary>
        void setActiveTab(int tab) //sets the selected tab (Temp, Lights, Power)
        {
            if (tab != activeTab)
            {
                if (tab <= 2 && tab >= 0)
                {
                    activeTab = tab;
                    Drawable backB = AndroidMethods.getDrawable(Activity, Resource.Drawable.backgroundRoomTabActive);
                    Drawable back = AndroidMethods.getDrawable(Activity, Resource.Drawable.backgroundRoomTab);
                    tempTab.Background = activeTab == 0 ? backB : back;
                    lightsTab.Background = activeTab == 1 ? backB : back;
                    powerTab.Background = activeTab == 2 ? backB : back;

                    // Stopped before the branch below, so the lights and power tabs each begin
                    // from a stopped stream and the thermostat tab starts none at all.
                    Initializer.deviceHandler.stopDataStream();
                    if (activeTab == 0)
                    {
                        linearLayoutTemp.Visibility = ViewStates.Visible;
                        linearLayoutLights.Visibility = ViewStates.Gone;
                        linearLayoutPower.Visibility = ViewStates.Gone;
                        sceneSelector.Visibility = ViewStates.Visible;
                    }
                    else if (activeTab == 1)
                    {
                        linearLayoutLights.Visibility = ViewStates.Visible;
                        linearLayoutTemp.Visibility = ViewStates.Gone;
                        linearLayoutPower.Visibility = ViewStates.Gone;
                        // Selects the current room's rows by SESInfoID and RoomID from the local
                        // KeyRoomEcoDeviceData table, then keeps those whose DeviceType contains
                        // "switch" in any letter case, so "Switch" and "SWITCH" both match. The
                        // filtered array is what the new stream is given.
                        Initializer.deviceHandler.beginDataStream(SQLActions.query<KeyRoomEcoDeviceData>("SELECT * FROM KeyRoomEcoDeviceData WHERE `SESInfoID` = ? AND `RoomID` = ?", new object[] { RoomHandler.CurrentRoom.SESInfoID, RoomHandler.CurrentRoom.RoomID }).Where(d => d.DeviceType.ToLower().Contains("switch")).ToArray());

                        sceneSelector.Visibility = ViewStates.Gone;
                    }
                    else if (activeTab == 2)
                    {
                        linearLayoutPower.Visibility = ViewStates.Visible;
                        linearLayoutTemp.Visibility = ViewStates.Gone;
                        linearLayoutLights.Visibility = ViewStates.Gone;
                        // Same room query as the lights tab, but the filter keeps rows whose
                        // DeviceType contains "guard", again ignoring case.
                        Initializer.deviceHandler.beginDataStream(SQLActions.query<KeyRoomEcoDeviceData>("SELECT * FROM KeyRoomEcoDeviceData WHERE `SESInfoID` = ? AND `RoomID` = ?", new object[] { RoomHandler.CurrentRoom.SESInfoID, RoomHandler.CurrentRoom.RoomID }).Where(d => d.DeviceType.ToLower().Contains("guard")).ToArray());

                        sceneSelector.Visibility = ViewStates.Gone;
                    }

                }
            }
        }
        /// <summary>
        /// The room picker shows only when more than one room exists. With one room or none it
        /// becomes Invisible, which hides it but keeps its space in the layout. Unlike the device
        /// callbacks, this one has no currentBaseFragment check and posts through
        /// MainActivity.RunOnUiThread.
        /// </summary>
        public void displayRoomData(List<KeyRoomPropertyData> roomData)
        {
            MainActivity.RunOnUiThread(new Action(delegate {
                if (Initializer.roomHandler.AllRooms.Select(r => r.RoomName).ToArray().Length > 1)
                {
                    roomSelector.Visibility = ViewStates.Visible;
                    roomSelector.Text = RoomHandler.CurrentRoom.PropertyName + "\n" + RoomHandler.CurrentRoom.RoomName + " ▼";
                }
                else
                {
                    roomSelector.Visibility = ViewStates.Invisible;
                }
            }));
        }
        public void setPropertyNameText(string text)
        {

        }

        /// <summary>
        /// Builds a QRCodeScannerActivity around this fragment's host Activity and runs a single
        /// scan with scanOnce.
        /// </summary>
        public void showQRCodeScanner()
        {
            Activities.QRCodeScannerActivity scanner = new Activities.QRCodeScannerActivity(base.Activity, false);
            scanner.scanOnce();
        }
        /// <summary>
        /// Opens QRCodeViewActivity through MainActivity instead of this fragment.
        /// </summary>
        public void showQRCode()
        {
            MainActivity.StartActivity(typeof(EcoManageAndroid.Activities.QRCodeViewActivity));
        }
        /// <summary>
        /// Shows the setpoint text exactly as received, so any formatting is up to the caller. The
        /// guard skips the update when MainActivity.currentBaseFragment is null or is not exactly a
        /// RoomFragment; GetType equality means a subclass would not pass. RunOnUiThread moves the
        /// view change onto the UI thread. Every display method below uses this same guard.
        /// </summary>
        public void displaySetpointValue(string value)
        {
            if (EcoManageAndroid.Activities.MainActivity.currentBaseFragment != null)
            {
                if (EcoManageAndroid.Activities.MainActivity.currentBaseFragment.GetType() == typeof(RoomFragment))
                {
                    Activity.RunOnUiThread(new Action(delegate {
                        textSetpoint.Text = value;
                    }));
                }
            }
        }

        /// <summary>
        /// Same guard and UI-thread hop as displaySetpointValue; writes the reported room
        /// temperature text unchanged.
        /// </summary>
        public void displayCurrentTempValue(string value)
        {
            if (EcoManageAndroid.Activities.MainActivity.currentBaseFragment != null)
            {
                if (EcoManageAndroid.Activities.MainActivity.currentBaseFragment.GetType() == typeof(RoomFragment))
                {
                    Activity.RunOnUiThread(new Action(delegate {
                        textCurrentTemp.Text = value;
                    }));
                }
            }
        }

        /// <summary>
        /// Same guard; puts the unit label, as given, into textTempType.
        /// </summary>
        public void displayTempUnits(string value)
        {
            if (EcoManageAndroid.Activities.MainActivity.currentBaseFragment != null)
            {
                if (EcoManageAndroid.Activities.MainActivity.currentBaseFragment.GetType() == typeof(RoomFragment))
                {
                    Activity.RunOnUiThread(new Action(delegate {
                        textTempType.Text = value;
                    }));
                }
            }
        }

        /// <summary>
        /// Highlights the mode cells from one Mode value. Auto lights up both Cool and Heat, Cool
        /// or Heat lights up only its own cell, and Off lights up only the off cell. In Off the
        /// setpoint buttons are removed with Gone; any other mode makes them Visible again, so they
        /// follow the last reported mode. The fan cell's background is not touched here.
        /// </summary>
        public void displayCurrentMode(Mode mode)
        {
            if (EcoManageAndroid.Activities.MainActivity.currentBaseFragment != null)
            {
                if (EcoManageAndroid.Activities.MainActivity.currentBaseFragment.GetType() == typeof(RoomFragment))
                {
                    Activity.RunOnUiThread(new Action(delegate {
                        Drawable backB = AndroidMethods.getDrawable(Activity, Resource.Drawable.backgroundRoomTabActive);
                        Drawable back = AndroidMethods.getDrawable(Activity, Resource.Drawable.backgroundRoomTab);
                        linearLayoutCool.Background = mode == Mode.Auto || mode == Mode.Cool ? backB : back;
                        linearLayoutHeat.Background = mode == Mode.Auto || mode == Mode.Heat ? backB : back;
                        linearLayoutOff.Background = mode == Mode.Off ? backB : back;
                        isOff = mode == Mode.Off;
                        buttonTempUp.Visibility = isOff ? ViewStates.Gone : ViewStates.Visible;
                        buttonTempDown.Visibility = isOff ? ViewStates.Gone : ViewStates.Visible;
                    }));
                }
            }
        }

        /// <summary>
        /// Stores the one-based state and its labels, then redraws the mode bar and the scene
        /// selector on the UI thread. With two or more states, the selector shows states[state -
        /// 1]. For example, state 3 with Home, Away, Sleep shows "Sleep" with the sleep icon. With
        /// one state or none, the selector is made Invisible.
        /// </summary>
        public void displayCurrentState(int state, string[] states)
        {
            // The fields are set before the currentBaseFragment guard, so the scene picker gets
            // the new list even while another fragment is current.
            this.state = state;
            this.states = states;

            int count = states.Length;
            if (state < 1)
            {
                state = 1; // Fallback to 1 if STATE is less than 1 (for some reason)
            }
            if (EcoManageAndroid.Activities.MainActivity.currentBaseFragment != null)
            {
                if (EcoManageAndroid.Activities.MainActivity.currentBaseFragment.GetType() == typeof(RoomFragment))
                {
                    Activity.RunOnUiThread(new Action(delegate {
                        // Run on every state report, so the fan cell is shown or removed again
                        // from deviceHandler.getFanSpeeds() each time.
                        drawModeBarItems();
                        // Requiring more than one entry means a single state is never offered as a
                        // choice.
                        if (states.Length > 1)
                        {
                            sceneSelector.Visibility = ViewStates.Visible;
                            System.Console.WriteLine("STATE POSITION" + state);
                            // Icon and text follow the same case-insensitive substring order as
                            // the scene picker's click handler: home, away, sleep, vacation,
                            // otherwise text only in sceneSelectorTextAlt.
                            sceneSelectorText.Text = states[state - 1];
                            if (states[state-1].ToLower().Contains("home"))
                            {
                                sceneSelectorImage.Visibility = ViewStates.Visible;
                                sceneSelectorText.Visibility = ViewStates.Visible;
                                sceneSelectorTextAlt.Visibility = ViewStates.Gone;
                                sceneSelectorText.Text = states[state-1];
                                sceneSelectorImage.SetImageResource(Resource.Drawable.stateHome);
                            }else if(states[state - 1].ToLower().Contains("away"))
                            {
                                sceneSelectorImage.Visibility = ViewStates.Visible;
                                sceneSelectorText.Visibility = ViewStates.Visible;
                                sceneSelectorTextAlt.Visibility = ViewStates.Gone;
                                sceneSelectorText.Text = states[state - 1];
                                sceneSelectorImage.SetImageResource(Resource.Drawable.stateAway);
                            }else if(states[state - 1].ToLower().Contains("sleep"))
                            {
                                sceneSelectorImage.Visibility = ViewStates.Visible;
                                sceneSelectorText.Visibility = ViewStates.Visible;
                                sceneSelectorTextAlt.Visibility = ViewStates.Gone;
                                sceneSelectorText.Text = states[state - 1];
                                sceneSelectorImage.SetImageResource(Resource.Drawable.stateSleep);
                            }else if (states[state - 1].ToLower().Contains("vacation"))
                            {
                                sceneSelectorImage.Visibility = ViewStates.Visible;
                                sceneSelectorText.Visibility = ViewStates.Visible;
                                sceneSelectorTextAlt.Visibility = ViewStates.Gone;
                                sceneSelectorText.Text = states[state - 1];
                                sceneSelectorImage.SetImageResource(Resource.Drawable.stateVacation);
                            }
                            else
                            {
                                sceneSelectorImage.Visibility = ViewStates.Gone;
                                sceneSelectorText.Visibility = ViewStates.Gone;
                                sceneSelectorTextAlt.Visibility = ViewStates.Visible;
                                sceneSelectorTextAlt.Text = states[state - 1];
                            }
                        }
                        else
                        {
                            sceneSelector.Visibility = ViewStates.Invisible;
                        }
                    }));
                }
            }
        }

        /// <summary>
        /// Acts only when speed is below speeds.Length, and only speeds 0 to 3 have an icon: off,
        /// low, medium and high. A speed of 4 with five labels passes the bound test but matches no
        /// branch, so the previous icon stays; a negative speed also leaves it unchanged.
        /// </summary>
        public void displayFanSpeed(int speed, string[] speeds)
        {
            if (speed < speeds.Length)
            {
                if (EcoManageAndroid.Activities.MainActivity.currentBaseFragment != null)
                {
                    if (EcoManageAndroid.Activities.MainActivity.currentBaseFragment.GetType() == typeof(RoomFragment))
                    {
                        Activity.RunOnUiThread(new Action(delegate {
                            if (speed == 0)
                            {
                                buttonFan.Background = AndroidMethods.getDrawable(Activity, Resource.Drawable.IXBETIA_Icon_Fan_Off);
                            }
                            else if (speed == 1)
                            {
                                buttonFan.Background = AndroidMethods.getDrawable(Activity, Resource.Drawable.IXBETIA_Icon_Fan_Low);
                            }
                            else if (speed == 2)
                            {
                                buttonFan.Background = AndroidMethods.getDrawable(Activity, Resource.Drawable.IXBETIA_Icon_Fan_Medium);
                            }
                            else if (speed == 3)
                            {
                                buttonFan.Background = AndroidMethods.getDrawable(Activity, Resource.Drawable.IXBETIA_Icon_Fan_High);
                            }
                        }));
                    }
                }
            }
        }
        public void displayHoldState(bool state)
        {
            if (EcoManageAndroid.Activities.MainActivity.currentBaseFragment != null)
            {
                if (EcoManageAndroid.Activities.MainActivity.currentBaseFragment.GetType() == typeof(RoomFragment))
                {
                    Activity.RunOnUiThread(new Action(delegate {
                        performingEventFreeHoldStateSwitch = true;
                        performingEventFreeHoldStateSwitch = false;
                    }));
                }
            }
        }
        bool performingEventFreeHoldStateSwitch = false;
        /// <summary>
        /// Shows the thermostat picker only when ThermostatNames holds two or more names; a null,
        /// empty or single-entry list makes it Invisible. The label starts as
        /// DeviceHandler.CurrentThermostat.Room and is replaced by the Name of the first
        /// ThermostatNameOverride row for that thermostat, if any; with no row, the Room text
        /// stays.
        /// </summary>
        public void displayAvailableThermostats()
        {
            if (EcoManageAndroid.Activities.MainActivity.currentBaseFragment != null)
            {
                if (EcoManageAndroid.Activities.MainActivity.currentBaseFragment.GetType() == typeof(RoomFragment))
                {
                    Activity.RunOnUiThread(new Action(delegate {
                        textThermostat.Invalidate();
                        if (Initializer.deviceHandler.ThermostatNames != null)
                        {
                            if (Initializer.deviceHandler.ThermostatNames.Length > 1)
                            {
                                textThermostat.Visibility = ViewStates.Visible;

                                string thermoName = DeviceHandler.CurrentThermostat.Room;

                                // The query is parameterised with the current thermostat's PKey,
                                // so only override rows for the selected thermostat are read,
                                // through SQLActions2.
                                ThermostatNameOverride[] overrides = SQLActions2.query<ThermostatNameOverride>("SELECT * FROM `ThermostatNameOverride` WHERE `PKey` = ?", new object[] { DeviceHandler.CurrentThermostat.PKey }).ToArray();
                                if (overrides.Length > 0)
                                {
                                    thermoName = overrides[0].Name;
                                }

                                textThermostat.Text = thermoName + " ▼";
                            }
                            else
                            {
                                textThermostat.Visibility = ViewStates.Invisible;
                            }
                        }
                        else
                        {
                            textThermostat.Visibility = ViewStates.Invisible;
                        }
                    }));
                }
            }
        }

        /// <summary>
        /// Rebuilds the whole lights grid on each call. Existing views are removed first. An All
        /// Lights cell is added when there are two or more switches. The switches then follow in
        /// centred rows of three, and a last row holds the one or two left over. Each cell is a
        /// name label, a 10dp spacer and a 93dp square image chosen from the switch's on flag and
        /// its groupType.
        /// </summary>
        public void displaySwitches(UISwitchObject[] switchObjects)
        {
            if (EcoManageAndroid.Activities.MainActivity.currentBaseFragment != null)
            {
                if (EcoManageAndroid.Activities.MainActivity.currentBaseFragment.GetType() == typeof(RoomFragment))
                {
                    Activity.RunOnUiThread(new Action(delegate {
                        // Clearing first keeps repeated calls from stacking duplicate rows in the
                        // scroll container.
                        scrollViewLights.RemoveAllViews();
                        lights = switchObjects;
                        int count = switchObjects.Length;
                        if (count > 1)
                        {
                            // The All Lights cell sits alone in its own centred row above the
                            // grid, with a 10dp spacer above and below its image.
                            LinearLayout horizontalLayout = new LinearLayout(Activity);
                            horizontalLayout.SetGravity(GravityFlags.CenterHorizontal);
                            horizontalLayout.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                            LinearLayout verticalLayout = new LinearLayout(Activity);
                            verticalLayout.Orientation = Orientation.Vertical;
                            // TableLayout.LayoutParams derives from LinearLayout.LayoutParams, so
                            // inside these plain LinearLayouts it carries a weight: 1 for the cell
                            // and 2 for the label.
                            verticalLayout.LayoutParameters = new TableLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, 1);
                            TextView t = new TextView(Activity);
                            t.LayoutParameters = new TableLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent, 2);
                            t.Gravity = GravityFlags.CenterHorizontal;
                            t.SetTextSize(Android.Util.ComplexUnitType.Sp, 12);
                            t.Text = "All Lights";

                            ImageView topSpacer = new ImageView(Activity);
                            int topSpacerSize = (int)AndroidMethods.getDPValue(Activity, 10);
                            topSpacer.LayoutParameters = new TableLayout.LayoutParams(topSpacerSize, topSpacerSize, 1);

                            ImageView image = new ImageView(Activity);
                            int widthHeight = (int)AndroidMethods.getDPValue(Activity, 93);
                            image.LayoutParameters = new TableLayout.LayoutParams(widthHeight, widthHeight, 1);

                            ImageView bottomSpacer = new ImageView(Activity);
                            int bottomSpacerSize = (int)AndroidMethods.getDPValue(Activity, 10);
                            bottomSpacer.LayoutParameters = new TableLayout.LayoutParams(bottomSpacerSize, bottomSpacerSize, 1);

                            // isAllOn is true as soon as any one light is on, so the All Lights
                            // icon shows on unless every light is off.
                            bool isAllOn = (from l in lights where l.@on select l).ToArray().Length != 0;

                            image.SetImageDrawable(AndroidMethods.getDrawable(Activity, isAllOn ? Resource.Drawable.LIGHT_ON : Resource.Drawable.LIGHT_OFF));
                            image.Click += (b, d) =>
                            {
                                // Passes true only when no light is on at click time, and false
                                // otherwise. The second argument is true from this lights grid,
                                // while the power grid passes false.
                                Initializer.deviceHandler.setAllDevices((from o in lights where o.@on select o).ToArray().Length < 1, true);
                            };

                            verticalLayout.AddView(t);
                            verticalLayout.AddView(topSpacer);
                            verticalLayout.AddView(image);
                            verticalLayout.AddView(bottomSpacer);
                            horizontalLayout.AddView(verticalLayout);
                            scrollViewLights.AddView(horizontalLayout);
                        }
                        // Builds full rows only, because i must stay below count - 2. With 7
                        // switches, rows start at 0 and 3, and index 6 is left for the remainder
                        // row. With 2 switches, this loop does not run at all.
                        for (int i = 0; i < count - 2; i += 3)
                        {
                            LinearLayout horizontalLayout = new LinearLayout(Activity);
                            horizontalLayout.SetGravity(GravityFlags.CenterHorizontal);
                            horizontalLayout.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                            for (int j = 0; j < 3; ++j)
                            {
                                // index is declared inside the loop body, so each click lambda
                                // below captures its own copy and toggles the switch its cell was
                                // built for.
                                int index = j + i;
                                LinearLayout verticalLayout = new LinearLayout(Activity);
                                verticalLayout.Orientation = Orientation.Vertical;
                                verticalLayout.LayoutParameters = new TableLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, 1);
                                TextView t = new TextView(Activity);
                                t.LayoutParameters = new TableLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent, 2); // 2 / 3
                                t.Gravity = GravityFlags.CenterHorizontal;
                                t.SetTextSize(Android.Util.ComplexUnitType.Sp, 12);
                                t.Text = switchObjects[index].name;

                                ImageView spacer = new ImageView(Activity);
                                int spacerSize = (int)AndroidMethods.getDPValue(Activity, 10);
                                spacer.LayoutParameters = new TableLayout.LayoutParams(spacerSize, spacerSize, 1);


                                ImageView img = new ImageView(Activity);
                                int widthHeight = (int)AndroidMethods.getDPValue(Activity, 93);
                                img.LayoutParameters = new TableLayout.LayoutParams(widthHeight, widthHeight, 1);

                                if (switchObjects[index].groupType == GroupType.Color)
                                {
                                    // Color-group switches use the colour-lamp icons; every other
                                    // group type uses the surface-light icons.
                                    img.SetImageDrawable(AndroidMethods.getDrawable(Activity, switchObjects[index].on ? Resource.Drawable.colorLampOn : Resource.Drawable.colorLamp));
                                }
                                else
                                {
                                    img.SetImageDrawable(AndroidMethods.getDrawable(Activity, switchObjects[index].on ? Resource.Drawable.IXBETIA_Surface_Light_On : Resource.Drawable.IXBETIA_Surface_Light_Off));
                                }
                                // Flips the on flag of the UISwitchObject in the array and sends
                                // it with setSwitch. The image is not redrawn here, so the icon
                                // changes only when the next displaySwitches call rebuilds the
                                // grid.
                                img.Click += (b, d) =>
                                {
                                    switchObjects[index].on = !switchObjects[index].on;
                                    Initializer.deviceHandler.setSwitch(switchObjects[index], 0);
                                    // CALL MVVM | SEND TOGGLE COMMAND
                                };
                                verticalLayout.AddView(t); // ADD TO TEXT WIDGET
                                verticalLayout.AddView(spacer);
                                verticalLayout.AddView(img); // ADD TO IMAGE VIEW
                                horizontalLayout.AddView(verticalLayout); // ADD 3 TEXT + IMAGE WIDGETS TO HORIZONTAL VIEW
                            }
                            scrollViewLights.AddView(horizontalLayout); // ADD ROW TO SCROLL VIEW
                        }
                        // count % 3 switches are left after the full rows; for example, 7 leaves
                        // 1, 8 leaves 2, and 9 leaves 0, so no extra row is added.
                        int remainder = count % 3;
                        if (remainder > 0)
                        {
                            LinearLayout horizontalLayout = new LinearLayout(Activity);
                            horizontalLayout.SetGravity(GravityFlags.CenterHorizontal);
                            horizontalLayout.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                            for (int i = remainder; i > 0; --i)
                            {
                                // Counts back from the end of the array: with 8 switches, i = 2
                                // then 1 gives indices 6 and 7, the two not placed in a full row.
                                int index = switchObjects.Length - i;
                                LinearLayout verticalLayout = new LinearLayout(Activity);
                                verticalLayout.Orientation = Orientation.Vertical;
                                verticalLayout.LayoutParameters = new TableLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, 1);
                                TextView t = new TextView(Activity);
                                t.LayoutParameters = new TableLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent, 2); // 2 / 3
                                t.Gravity = GravityFlags.CenterHorizontal;
                                t.SetTextSize(Android.Util.ComplexUnitType.Sp, 12);
                                t.Text = switchObjects[index].name;

                                ImageView spacer = new ImageView(Activity);
                                int spacerSize = (int)AndroidMethods.getDPValue(Activity, 10);
                                spacer.LayoutParameters = new TableLayout.LayoutParams(spacerSize, spacerSize, 1);

                                ImageView img = new ImageView(Activity);
                                int widthHeight = (int)AndroidMethods.getDPValue(Activity, 93);
                                img.LayoutParameters = new TableLayout.LayoutParams(widthHeight, widthHeight, 1);

                                if (switchObjects[index].groupType == GroupType.Color)
                                {
                                    img.SetImageDrawable(AndroidMethods.getDrawable(Activity, switchObjects[index].on ? Resource.Drawable.colorLampOn : Resource.Drawable.colorLamp));
                                }
                                else
                                {
                                    img.SetImageDrawable(AndroidMethods.getDrawable(Activity, switchObjects[index].on ? Resource.Drawable.IXBETIA_Surface_Light_On : Resource.Drawable.IXBETIA_Surface_Light_Off));
                                }
                                img.Click += (b, d) =>
                                {
                                    switchObjects[index].on = !switchObjects[index].on;
                                    Initializer.deviceHandler.setSwitch(switchObjects[index], 0);

                                    // CALL MVVM | SEND TOGGLE COMMAND
                                };
                                verticalLayout.AddView(t); // ADD TO TEXT WIDGET
                                verticalLayout.AddView(spacer);
                                verticalLayout.AddView(img); // ADD TO IMAGE VIEW
                                horizontalLayout.AddView(verticalLayout); // ADD 3 TEXT + IMAGE WIDGETS TO HORIZONTAL VIEW
                            }
                            scrollViewLights.AddView(horizontalLayout); // ADD ROW TO SCROLL VIEW
                        }
                    }));
                }
            }
        }

        /// <summary>
        /// Rebuilds the power grid in the same shape as the lights grid: cleared, an All Power cell
        /// when there are two or more outlets, full rows of three, then a remainder row. A Single
        /// outlet's image is overlaid by two transparent buttons stacked vertically, the top
        /// toggling topOn and the bottom bottomOn. Other group types get one image whose click
        /// inverts both flags.
        /// </summary>
        public void displayOutlets(UIOutletObject[] outletObjects)
        {
            if (EcoManageAndroid.Activities.MainActivity.currentBaseFragment != null)
            {
                if (EcoManageAndroid.Activities.MainActivity.currentBaseFragment.GetType() == typeof(RoomFragment))
                {
                    Activity.RunOnUiThread(new Action(delegate {
                        scrollViewPower.RemoveAllViews();
                        outlets = outletObjects;
                        int count = outlets.Length;
                        if (count > 1)
                        {
                            LinearLayout horizontalLayout = new LinearLayout(Activity);
                            horizontalLayout.SetGravity(GravityFlags.CenterHorizontal);
                            horizontalLayout.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                                LinearLayout verticalLayout = new LinearLayout(Activity);
                                verticalLayout.Orientation = Orientation.Vertical;
                                verticalLayout.LayoutParameters = new TableLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, 1);
                                TextView t = new TextView(Activity);
                                t.LayoutParameters = new TableLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent, 2);
                                t.Gravity = GravityFlags.CenterHorizontal;
                                t.SetTextSize(Android.Util.ComplexUnitType.Sp, 12);
                                t.Text = "All Power";

                                ImageView topSpacer = new ImageView(Activity);
                                int topSpacerSize = (int)AndroidMethods.getDPValue(Activity, 10);
                                topSpacer.LayoutParameters = new TableLayout.LayoutParams(topSpacerSize, topSpacerSize, 1);

                                ImageView image = new ImageView(Activity);
                                int widthHeight = (int)AndroidMethods.getDPValue(Activity, 93);
                                image.LayoutParameters = new TableLayout.LayoutParams(widthHeight, widthHeight, 1);

                                ImageView bottomSpacer = new ImageView(Activity);
                                int bottomSpacerSize = (int)AndroidMethods.getDPValue(Activity, 10);
                                bottomSpacer.LayoutParameters = new TableLayout.LayoutParams(bottomSpacerSize, bottomSpacerSize, 1);

                                // isAllOn is true when any outlet has either its top or its bottom
                                // half on.
                                bool isAllOn = (from o in outlets where o.bottomOn || o.topOn select o).ToArray().Length != 0;

                                image.SetImageDrawable(AndroidMethods.getDrawable(Activity, isAllOn ? Resource.Drawable.outletOn : Resource.Drawable.outletOff));
                                image.Click += (b, d) =>
                                {
                            // Sends true only when no outlet has either half on at click time;
                            // this grid passes false as the second argument where the lights grid
                            // passes true.
                            Initializer.deviceHandler.setAllDevices((from o in outlets where o.topOn || o.bottomOn select o).ToArray().Length < 1, false);
                                };

                                verticalLayout.AddView(t);
                                verticalLayout.AddView(topSpacer);
                                verticalLayout.AddView(image);
                                verticalLayout.AddView(bottomSpacer);
                                horizontalLayout.AddView(verticalLayout);
                                scrollViewPower.AddView(horizontalLayout); // ADD ROW TO SCROLL VIEW
                        }
                        // Same full-row bound as displaySwitches: stopping while i < count - 2
                        // leaves any partial row for the remainder block.
                        for (int i = 0; i < count - 2; i += 3)
                        {
                            LinearLayout horizontalLayout = new LinearLayout(Activity);
                            horizontalLayout.SetGravity(GravityFlags.CenterHorizontal);
                            horizontalLayout.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                            for (int j = 0; j < 3; ++j)
                            {
                                int index = j + i;
                                LinearLayout verticalLayout = new LinearLayout(Activity);
                                verticalLayout.Orientation = Orientation.Vertical;
                                verticalLayout.LayoutParameters = new TableLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, 1);
                                TextView t = new TextView(Activity);
                                t.LayoutParameters = new TableLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent, 2);
                                t.Gravity = GravityFlags.CenterHorizontal;
                                t.SetTextSize(Android.Util.ComplexUnitType.Sp, 12);
                                t.Text = outletObjects[index].name;

                                ImageView spacer = new ImageView(Activity);
                                int spacerSize = (int)AndroidMethods.getDPValue(Activity, 10);
                                spacer.LayoutParameters = new TableLayout.LayoutParams(spacerSize, spacerSize, 1);

                                // sideView is a vertical LinearLayout sized to the 93dp square. It
                                // holds the two tap buttons for a Single outlet, or the lone image
                                // for any other group type.
                                LinearLayout sideView = new LinearLayout(Activity);
                                sideView.Orientation = Orientation.Vertical;
                                int widthHeight = (int)AndroidMethods.getDPValue(Activity, 93);
                                sideView.LayoutParameters = new TableLayout.LayoutParams(widthHeight, widthHeight, 1);

                                FrameLayout frame = new FrameLayout(Activity);
                                frame.LayoutParameters = new TableLayout.LayoutParams(widthHeight, widthHeight, 1);
                                // For a Single outlet the image goes into the FrameLayout first
                                // and sideView is added over it, so the two invisible buttons
                                // split the image into a top and a bottom tap area.
                                if (outletObjects[index].groupType == GroupType.Single)
                                {

                                    ImageView image = new ImageView(Activity);
                                    image.LayoutParameters = new TableLayout.LayoutParams(widthHeight, widthHeight, 1);
                                    // The icon reads both flags: both on shows both_high, only top
                                    // shows top_high, only bottom shows bottom_high, and neither
                                    // shows off.
                                    image.SetImageDrawable(AndroidMethods.getDrawable(Activity, (outletObjects[index].topOn && outletObjects[index].bottomOn) ? Resource.Drawable.both_high : outletObjects[index].topOn ? Resource.Drawable.top_high : outletObjects[index].bottomOn ? Resource.Drawable.bottom_high : Resource.Drawable.off));
                                    Button btn1 = new Button(Activity);
                                    btn1.LayoutParameters = new TableLayout.LayoutParams(widthHeight / 2, widthHeight / 2, 1);
                                    // Color(0, 0, 0, 0) has zero alpha, so the buttons are fully
                                    // transparent and only the image beneath them is seen.
                                    btn1.SetBackgroundColor(new Color(0, 0, 0, 0));

                                    Button btn2 = new Button(Activity);
                                    btn2.LayoutParameters = new TableLayout.LayoutParams(widthHeight / 2, widthHeight / 2, 1);
                                    btn2.SetBackgroundColor(new Color(0, 0, 0, 0));
                                    btn1.Click += (b, d) =>
                                    {
                                // Only topOn changes. The whole outlet object is then sent with
                                // setOutlet, and the icon stays as it is until the next
                                // displayOutlets call.
                                outletObjects[index].topOn = !outletObjects[index].topOn;
                                        Initializer.deviceHandler.setOutlet(outletObjects[index], 0);
                                        // CALL MVVM | SEND TOGGLE COMMAND
                                    };

                                    btn2.Click += (b, d) =>
                                    {
                                        outletObjects[index].bottomOn = !outletObjects[index].bottomOn;
                                        Initializer.deviceHandler.setOutlet(outletObjects[index], 0);
                                        // CALL MVVM | SEND TOGGLE COMMAND
                                    };

                                    verticalLayout.AddView(t); // ADD TO TEXT WIDGET
                                    verticalLayout.AddView(spacer);
                                    frame.AddView(image); // ADD TO IMAGE VIEW
                                    sideView.AddView(btn1);
                                    sideView.AddView(btn2);
                                    frame.AddView(sideView);
                                    verticalLayout.AddView(frame);
                                    horizontalLayout.AddView(verticalLayout);
                                }
                                else
                                {
                                    ImageView image = new ImageView(Activity);
                                    image.LayoutParameters = new TableLayout.LayoutParams(widthHeight, widthHeight, 1);
                                    // A non-Single outlet is drawn as on when either of its halves
                                    // is on.
                                    image.SetImageDrawable(AndroidMethods.getDrawable(Activity, (outletObjects[index].topOn || outletObjects[index].bottomOn) ? Resource.Drawable.IXBETIA_Icon_On : Resource.Drawable.IXBETIA_Icon_Off));
                                    image.Click += (b, d) =>
                                    {
                                        // Each flag is inverted separately before the object is
                                        // sent with setOutlet.
                                        outletObjects[index].topOn = !outletObjects[index].topOn;
                                outletObjects[index].bottomOn = !outletObjects[index].bottomOn;
                                Initializer.deviceHandler.setOutlet(outletObjects[index], 0);
                                        // CALL MVVM | SEND TOGGLE COMMAND
                                    };
                                    verticalLayout.AddView(t); // ADD TO TEXT WIDGET
                                    verticalLayout.AddView(spacer);
                                    sideView.AddView(image); // ADD TO IMAGE VIEW
                                    verticalLayout.AddView(sideView);
                                    horizontalLayout.AddView(verticalLayout);
                                }
                                // ADD 3 TEXT + IMAGE WIDGETS TO HORIZONTAL VIEW
                            }
                            scrollViewPower.AddView(horizontalLayout); // ADD ROW TO SCROLL VIEW
                        }
                        // count - (count/3)*3 uses integer division and equals count % 3 for these
                        // non-negative counts; for example, 5 gives 5 - 3 = 2.
                        int remainder = count - (count/3) * 3;

                        if (remainder > 0)
                        {

                            LinearLayout horizontalLayout = new LinearLayout(Activity);
                            horizontalLayout.SetGravity(GravityFlags.CenterHorizontal);
                            horizontalLayout.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                            for (int i = remainder; i > 0; --i)
                            {
                                // Same back-counting as displaySwitches: with 5 outlets, the
                                // remainder row holds indices 3 and 4.
                                int index = outletObjects.Length - i;
                                LinearLayout verticalLayout = new LinearLayout(Activity);
                                verticalLayout.Orientation = Orientation.Vertical;
                                verticalLayout.LayoutParameters = new TableLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, 1);
                                TextView t = new TextView(Activity);
                                t.LayoutParameters = new TableLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent, 2); // 2 / 3
                                t.Gravity = GravityFlags.CenterHorizontal;
                                t.SetTextSize(Android.Util.ComplexUnitType.Sp, 12);
                                t.Text = outletObjects[index].name;

                                ImageView spacer = new ImageView(Activity);
                                int spacerSize = (int)AndroidMethods.getDPValue(Activity, 10);
                                spacer.LayoutParameters = new TableLayout.LayoutParams(spacerSize, spacerSize, 1);

                                LinearLayout sideView = new LinearLayout(Activity);
                                sideView.Orientation = Orientation.Vertical;
                                int widthHeight = (int)AndroidMethods.getDPValue(Activity, 93);
                                sideView.LayoutParameters = new TableLayout.LayoutParams(widthHeight, widthHeight, 1);

                                FrameLayout frame = new FrameLayout(Activity);
                                frame.LayoutParameters = new TableLayout.LayoutParams(widthHeight, widthHeight, 1);
                                if (outletObjects[index].groupType == GroupType.Single)
                                {

                                    ImageView img = new ImageView(Activity);
                                    img.LayoutParameters = new TableLayout.LayoutParams(widthHeight, widthHeight, 1);
                                    img.SetImageDrawable(AndroidMethods.getDrawable(Activity, (outletObjects[index].topOn  && outletObjects[index].bottomOn) ? Resource.Drawable.both_high : outletObjects[index].topOn ? Resource.Drawable.top_high : outletObjects[index].bottomOn ? Resource.Drawable.bottom_high : Resource.Drawable.off));
                                    Button btn1 = new Button(Activity);
                                    btn1.LayoutParameters = new TableLayout.LayoutParams(widthHeight / 2, widthHeight / 2, 1);
                                    btn1.SetBackgroundColor(new Color(0, 0, 0, 0));

                                    Button btn2 = new Button(Activity);
                                    btn2.LayoutParameters = new TableLayout.LayoutParams(widthHeight / 2, widthHeight / 2, 1);
                                    btn2.SetBackgroundColor(new Color(0, 0, 0, 0));
                                    btn1.Click += (b, d) =>
                                    {
                                outletObjects[index].topOn = !outletObjects[index].topOn;
                                        Initializer.deviceHandler.setOutlet(outletObjects[index], 0);

                                        // CALL MVVM | SEND TOGGLE COMMAND
                                    };

                                    btn2.Click += (b, d) =>
                                    {
                                        outletObjects[index].bottomOn = !outletObjects[index].bottomOn;
                                        Initializer.deviceHandler.setOutlet(outletObjects[index], 0);
                                        // CALL MVVM | SEND TOGGLE COMMAND
                                    };

                                    verticalLayout.AddView(t); // ADD TO TEXT WIDGET
                                    verticalLayout.AddView(spacer);
                                    frame.AddView(img); // ADD TO IMAGE VIEW
                                    sideView.AddView(btn1);
                                    sideView.AddView(btn2);
                                    frame.AddView(sideView);
                                    verticalLayout.AddView(frame);
                                    horizontalLayout.AddView(verticalLayout);
                                }
                                else
                                {
                                    ImageView img = new ImageView(Activity);
                                    img.LayoutParameters = new TableLayout.LayoutParams(widthHeight, widthHeight, 1);
                                    img.SetImageDrawable(AndroidMethods.getDrawable(Activity, (outletObjects[index].topOn || outletObjects[index].bottomOn) ? Resource.Drawable.IXBETIA_Icon_On : Resource.Drawable.IXBETIA_Icon_Off));
                                    img.Click += (b, d) =>
                                    {
                                        outletObjects[index].topOn = !outletObjects[index].topOn;
                                outletObjects[index].bottomOn = !outletObjects[index].bottomOn;
                                Initializer.deviceHandler.setOutlet(outletObjects[index], 0);
                                        // CALL MVVM | SEND TOGGLE COMMAND
                                    };
                                    verticalLayout.AddView(t); // ADD TO TEXT WIDGET
                                    verticalLayout.AddView(spacer);
                                    sideView.AddView(img); // ADD TO IMAGE VIEW
                                    verticalLayout.AddView(sideView);
                                    horizontalLayout.AddView(verticalLayout);
                                }
                                // ADD 3 TEXT + IMAGE WIDGETS TO HORIZONTAL VIEW
                            }
                            scrollViewPower.AddView(horizontalLayout); // ADD ROW TO SCROLL VIEW
                        }
                    }));
                }
            }
        }

        /// <summary>
        /// Shows a tab only when its own category exists and at least one other category does too,
        /// so a room with a single category shows no tabs. For example, thermostat and lights
        /// present shows those two tabs and hides power. If the active tab's category is missing,
        /// it moves to the first remaining tab in thermostat, lights, power order.
        /// </summary>
        public void displayAvailableTabs(bool hasStats, bool hasLights, bool hasOutlets)
        {
            if (EcoManageAndroid.Activities.MainActivity.currentBaseFragment != null)
            {
                if (EcoManageAndroid.Activities.MainActivity.currentBaseFragment.GetType() == typeof(RoomFragment))
                {
                    Activity.RunOnUiThread(new Action(delegate {
                        if ((hasStats && hasLights) || (hasStats && hasOutlets))
                        {
                            tempTab.Visibility = ViewStates.Visible;
                        }
                        else
                        {
                            tempTab.Visibility = ViewStates.Gone;
                        }
                        if ((hasLights && hasStats) || (hasLights && hasOutlets))
                        {
                            lightsTab.Visibility = ViewStates.Visible;
                        }
                        else
                        {
                            lightsTab.Visibility = ViewStates.Gone;
                        }
                        if ((hasOutlets && hasStats) || (hasOutlets && hasLights))
                        {
                            powerTab.Visibility = ViewStates.Visible;
                        }
                        else
                        {
                            powerTab.Visibility = ViewStates.Gone;
                        }
                        // The fallbacks run one after another on the updated activeTab. With only
                        // outlets present and activeTab 0, the first block moves to tab 2, and the
                        // later blocks then find tab 2 acceptable. With no category at all, none
                        // of them changes the tab.
                        if (!hasStats && activeTab == 0)
                        {
                            if(hasLights)
                            {
                                setActiveTab(1);
                            }else if(hasOutlets)
                            {
                                setActiveTab(2);
                            }
                        }
                        if(!hasLights && activeTab == 1)
                        {
                            if (hasStats)
                            {
                                setActiveTab(0);
                            }else if(hasOutlets)
                            {
                                setActiveTab(2);
                            }
                        }
                        if (!hasOutlets && activeTab == 2)
                        {
                            if (hasStats)
                            {
                                setActiveTab(0);
                            }else if(hasLights)
                            {
                                setActiveTab(1);
                            }
                        }
                    }));
                }
            }
            // Computed outside the UI-thread block and the currentBaseFragment guard, so the
            // static flag is updated even when this fragment is not current. Each of the three
            // if/else steps ORs in one pairwise condition, so the final value is true exactly when
            // at least two of the three flags are true.
            if ((hasStats && hasLights) || (hasStats && hasOutlets))
            {
                isTitleControls = true;
            }
            else
            {
                isTitleControls = false;
            }
            if (isTitleControls || (hasLights && hasStats) || (hasLights && hasOutlets))
            {
                isTitleControls = true;
            }
            else
            {
                isTitleControls = false;
            }
            if (isTitleControls || (hasOutlets && hasStats) || (hasOutlets && hasLights))
            {
                isTitleControls = true;
            }
            else
            {
                isTitleControls = false;
            }
        }
        /// <summary>
        /// Navigates with externalNavigation(8) when the did_compelte_setup preference is true and
        /// ESenseFragment.shouldReject is false; unlike the check in OnResume, it does not test
        /// is_authed.
        /// </summary>
        public void displayEsenseView()
        {
            if (Initializer.uipreferenceHandler.getBool("did_compelte_setup") && !ESenseFragment.shouldReject)
            {
                MainActivity.externalNavigation(8);
            }
        }
    }
}
