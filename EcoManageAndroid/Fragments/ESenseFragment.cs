/*
 * Drives the eSense home screen: it shows the current property and room and, when there are
 * several thermostats, the selected one, with pickers for both and a button back to the thermostat
 * view. OnCreate registers this fragment with Initializer as the UI for the eSense and room
 * handlers. OnCreateView starts the eSense refresh timer and colours the action bar, and
 * OnDestroyView stops the timer, so the timer runs only while the view exists. The go-home button
 * raises the shouldReject flag for 30 seconds.
 */
using System;
using System.Linq;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using CrossSQL.SQLTables;
using EcoManageAndroid.Activities;
using EcoManageAndroid.Adapters;
using EcoManageLibs;
using EcoManageLibs.Backend;
using EcoManageLibs.UIInterfaces;

namespace EcoManageAndroid.Fragments
{
    public class ESenseFragment : BaseFragment, IUIEsenseHandler, IUIRoomHandler
    {
        /// <summary>
        /// Raised by the go-home button and lowered by its one-shot timer 30 seconds later.
        /// </summary>
        public static bool shouldReject = false;
        public FrameLayout goHomeButton;
        private TextView roomSelector;
        private TextView textThermostat;

        /// <summary>
        /// Creation method
        /// </summary>
        /// <returns></returns>
        public static ESenseFragment NewInstance()
        {
            var fragment = new ESenseFragment { Arguments = new Bundle() };
            return fragment;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Initializer.initializeEsenseViewHandler(this);
            Initializer.initializeRoomHandler(this);
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            Initializer.eSenseHandler.stopRefreshTimer();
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
            // Started here and stopped in OnDestroyView, tying the refresh timer's life to the
            // view's.
            Initializer.eSenseHandler.startRefreshTimer();

            MainActivity.customActionView.SetBackgroundColor(Color.ParseColor("#45C9E3"));
            MainActivity.SupportActionBar.SetBackgroundDrawable(new ColorDrawable(Color.ParseColor("#45C9E3")));
            return inflater.Inflate(Resource.Layout.ESenseHomeScreen, null);
        }

        /// <summary>
        /// Sets UI Elements
        /// </summary>
        protected override void setUIElements()
        {
            goHomeButton = Activity.FindViewById<FrameLayout>(Resource.Id.ButtonGoHome);
            textThermostat = Activity.FindViewById<TextView>(Resource.Id.TextThermostats);
            roomSelector = Activity.FindViewById<TextView>(Resource.Id.TextRoomSelector);
            displayRoomData(Initializer.roomHandler.AllRooms.ToList());
            displayAvailableThermostats();
        }

        /// <summary>
        /// Sets UI Elements
        /// </summary>
        protected override void setUIEvents()
        {
            goHomeButton.Click += (b, d) =>
            {
                // Forces device state 1 and navigates with the same externalNavigation(0, 0) call
                // that goToThermostatView uses.
                Initializer.deviceHandler.forceSetState(1);
                MainActivity.externalNavigation(0, 0);
                shouldReject = true;
                System.Threading.Timer timer = null; // referenced by its callback, so it is not collected before it fires
                // Due after 30000 ms with an infinite period, so the timer fires exactly once on a
                // thread-pool thread, disposes itself and lowers the flag.
                timer = new System.Threading.Timer((o) => { timer.Dispose(); shouldReject = false; }, null, TimeSpan.FromMilliseconds(30000), System.Threading.Timeout.InfiniteTimeSpan);
            };

            roomSelector.Click += (b, d) =>
            {
                var alert = new Android.App.AlertDialog.Builder(Activity);
                // The tapped index goes to onRoomChanged; the label is then rebuilt from
                // RoomHandler.CurrentRoom, and the thermostat label is refreshed for the new room.
                alert.SetItems(Initializer.roomHandler.AllRooms.Select(r => r.RoomName).ToArray(), (sender, e) =>
                {
                    Initializer.roomHandler.onRoomChanged(e.Which);
                    roomSelector.Text = RoomHandler.CurrentRoom.PropertyName + "\n" + RoomHandler.CurrentRoom.RoomName + " ▼";
                    displayAvailableThermostats();
                });
                alert.Create();
                alert.Show();
            };

            textThermostat.Click += (b, d) =>
            {
                var alert = new Android.App.AlertDialog.Builder(Activity);
                // The tapped index goes to onSelectedThermostatChange. This label shows the plain
                // name from ThermostatNames, whereas displayAvailableThermostats prefers a stored
                // override name.
                alert.SetItems(Initializer.deviceHandler.ThermostatNames, (sender, e) =>
                {
                    Initializer.deviceHandler.onSelectedThermostatChange(e.Which);
                    textThermostat.Text = Initializer.deviceHandler.ThermostatNames[e.Which] + " ▼";
                });
                alert.Create();
                alert.Show();
            };
        }

        protected override void clearActionBarEvents()
        { }

        /// <summary>
        /// On Swipe down
        /// </summary>
        public override void handleSwipeDown() { }

        /// <summary>
        /// On swipe up
        /// </summary>
        public override void handleSwipeUp() { }

        /// <summary>
        /// Go to navigation page
        /// </summary>
        public void goToThermostatView()
        {
            MainActivity.externalNavigation(0, 0);
        }

        /// <summary>
        /// Display available thermostats
        /// </summary>
        public void displayAvailableThermostats()
        {
            Activity.RunOnUiThread(() =>
            {
                textThermostat.Invalidate();
                // The label is hidden when there are no names or only one thermostat. Otherwise it
                // shows the current thermostat's Room, replaced by the Name of the first
                // ThermostatNameOverride row whose PKey matches, queried with a bound parameter.
                if (Initializer.deviceHandler.ThermostatNames == null)
                {
                    textThermostat.Visibility = ViewStates.Invisible;
                    return;
                }

                if (Initializer.deviceHandler.ThermostatNames.Length > 1)
                {
                    textThermostat.Visibility = ViewStates.Visible;
                    string name = DeviceHandler.CurrentThermostat.Room;
                    var entry = CrossSQL.SQLActions2.query<ThermostatNameOverride>("SELECT * FROM `ThermostatNameOverride` WHERE `PKey` = ?", DeviceHandler.CurrentThermostat.PKey).ToArray();
                    if (entry.Count() != 0)
                    {
                        name = entry[0].Name;
                    }
                    textThermostat.Text = name + " ▼";
                }
                else
                {
                    textThermostat.Visibility = ViewStates.Invisible;
                }
            });
        }

        /// <summary>
        /// Display room data on screen
        /// </summary>
        /// <param name="roomData"></param>
        public void displayRoomData(System.Collections.Generic.List<KeyRoomPropertyData> roomData)
        {
            MainActivity.RunOnUiThread(() =>
            {
                // The selector appears only with more than one room, showing property and room on
                // two lines; otherwise it is removed from the layout.
                if (Initializer.roomHandler.AllRooms.Select(r => r.RoomName).ToArray().Length > 1)
                {
                    roomSelector.Visibility = ViewStates.Visible;
                    roomSelector.Text = RoomHandler.CurrentRoom.PropertyName + "\n" + RoomHandler.CurrentRoom.RoomName + " ▼";
                }
                else
                {
                    roomSelector.Visibility = ViewStates.Gone;
                }
            });
        }
    }
}
