/*
 * Shows the device groups of the current room in a list and routes user actions to the
 * devices-view and room handlers held by Initializer. setUIElements registers this fragment as the
 * UI for both handlers, builds the device list, fills the room picker and installs a fresh
 * DeviceGroupAdapter. setUIEvents then hooks row clicks and MainActivity's shared top button,
 * which clearActionBarEvents unhooks again. Row positions become a device type plus an index
 * within that type. The public methods serve the handler interfaces with name dialogs, the QR
 * scanner, the home key dialog and room display, posting UI work through RunOnUiThread.
 */
using System.Collections.Generic;
using System.Linq;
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
    public class DeviceGroupFragment : BaseFragment, IUIDevicesViewHandler, IUIRoomHandler
    {
        private ListView table;

        /// <summary>
        /// Creation method
        /// </summary>
        /// <returns></returns>
        public static DeviceGroupFragment NewInstance()
        {
            var fragment = new DeviceGroupFragment { Arguments = new Bundle() };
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
            return inflater.Inflate(Resource.Layout.DeviceGroupScreen, null);
        }

        /// <summary>
        /// On Resume
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            // Room data is fetched again on every resume, and the add button hidden in OnDestroy
            // is shown again.
            Initializer.roomHandler.getRoomData();
            MainActivity.topButton.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Clears action bar
        /// </summary>
        protected override void clearActionBarEvents()
        {
            // topButton is a static on MainActivity and outlives this fragment, so the handler
            // added in setUIEvents is removed here; otherwise it would stay attached and be added
            // again on the next visit.
            MainActivity.topButton.Click -= onAddButtonClicked;
        }

        /// <summary>
        /// On destroy
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            MainActivity.topButton.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// On add button clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void onAddButtonClicked(object sender, System.EventArgs e)
        {
            Initializer.devicesViewHandler.onAddGroupSelected();
        }

        /// <summary>
        /// Sets UI Elements
        /// </summary>
        protected override void setUIElements()
        {
            // Both handlers are initialised with this fragment as their UI before any of them are
            // used below.
            Initializer.initializeDevicesViewHandler(this);
            Initializer.initializeRoomHandler(this);
            Initializer.devicesViewHandler.setDeviceList();

            table = Activity.FindViewById<ListView>(Resource.Id.ListView1);
            displayRoomData(Initializer.roomHandler.AllRooms.ToList());
            resetTable();
        }

        /// <summary>
        /// Sets UI Elements
        /// </summary>
        protected override void setUIEvents()
        {
            table.ItemClick += (object sender, AdapterView.ItemClickEventArgs e) =>
            {
                handleTableRowClick(e.Position);
            };

            MainActivity.topButton.Click += onAddButtonClicked;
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
        /// On Row selected in table
        /// </summary>
        /// <param name="position"></param>
        private void handleTableRowClick(int position)
        {
            // Rows are mapped only when the adapter's type is exactly DeviceGroupAdapter. Position
            // 0 and the switch and outlet title positions are headers and are ignored. For
            // example, with StatCount 2 and SwitchCount 3, rows 1-2 are thermostats 0-1 and rows
            // 4-6 are switches 0-2 (4 - 1 - 3 = 0). Row 8 is outlet 0 (8 - 1 - 3 - 4 = 0), with
            // the titles at rows 3 and 7.
            if (table.Adapter != null && table.Adapter.GetType() == typeof(DeviceGroupAdapter))
            {
                var adapter = (DeviceGroupAdapter)table.Adapter;
                if (position == 0 || position == adapter.SwitchTitlePosition || position == adapter.OutletTitlePosition) { return; }
                // Thermostat rows occupy 1..StatCount, so subtracting one for the header gives the
                // zero-based thermostat index.
                if (adapter.HasStats && position <= adapter.StatCount)
                {
                    Initializer.devicesViewHandler.onDeviceSelected(DeviceType.Thermostat, position - 1);
                    return;
                }
                // The bound adds the thermostat title row only when thermostats exist; with none,
                // the switch header is position 0 and switch i sits at position i + 1.
                if (adapter.HasSwitches && position <= adapter.SwitchCount + adapter.StatCount + (adapter.HasStats ? 1 : 0))
                {
                    int shiftedPosition = position - 1 - (adapter.HasStats ? adapter.StatCount + 1 : 0);
                    Initializer.devicesViewHandler.onDeviceSelected(DeviceType.Switch, shiftedPosition);
                    return;
                }
                if (adapter.HasOutlets)
                {
                    // Subtracts the first header plus each earlier section's title and rows; any
                    // later non-title position lands here when outlets exist.
                    int shiftedPosition = position - 1 - (adapter.HasStats ? adapter.StatCount + 1 : 0) - (adapter.HasSwitches ? adapter.SwitchCount + 1 : 0);
                    Initializer.devicesViewHandler.onDeviceSelected(DeviceType.Outlet, shiftedPosition);
                    return;
                }
            }
        }

        /// <summary>
        /// Reset table and views
        /// </summary>
        public void resetTable()
        {
            // The title is rebuilt only when a room is selected, and a new adapter is created on
            // every reset so the list reflects the handlers' current data.
            Activity.RunOnUiThread(() =>
            {
                if (RoomHandler.CurrentRoom != null)
                    MainActivity.propTitle.Text = RoomHandler.CurrentRoom.PropertyName + "\n" + RoomHandler.CurrentRoom.RoomName + " ▼";
                table.InvalidateViews();
                table.Adapter = new DeviceGroupAdapter(Activity);
            });
        }

        /// <summary>
        /// Display name dialog
        /// </summary>
        /// <param name="currentName"></param>
        /// <param name="onConfirm"></param>
        /// <param name="onDelete"></param>
        public void displayNameDialog(string currentName, System.Action<string> onConfirm, System.Action onDelete = null)
        {
            // Without onDelete this is a Save/Cancel rename through the shared dialog handler.
            // With onDelete it is a DialogBuilder dialog with Cancel, Save and Delete buttons.
            // Either way onConfirm receives the field's text at the moment Save is pressed.
            View view = Activity.LayoutInflater.Inflate(Resource.Layout.EditTextDialog, null);
            EditText editText = view.FindViewById<EditText>(Resource.Id.EditTextField);
            editText.Text = currentName;
            // Puts the cursor after the existing name so typing continues from its end.
            editText.SetSelection(editText.Text.Length);

            if (onDelete == null)
            {
                Initializer.uidialogHandler.createDialog("Editing Device Name", "Save", "Cancel", view, new EditText[] { editText }, () => { onConfirm(editText.Text); });
            }
            else
            {
                AndroidLibs.DialogBuilder.createDialog(Activity, "Editing Device Group", "Cancel", "Save", "Delete", view,
                new EditText[] { editText }, (sender, e) =>

                   {
                       onConfirm(editText.Text);
                   }, (sender, e) =>
                   {
                       onDelete();
                   }
                , true);
            }
        }

        /// <summary>
        /// Get name for group dialog
        /// </summary>
        /// <param name="onOk"></param>
        public void getNameForGroup(System.Action<string> onOk)
        {
            View view = Activity.LayoutInflater.Inflate(Resource.Layout.EditTextDialog, null);
            EditText editText = view.FindViewById<EditText>(Resource.Id.EditTextField);
            Initializer.uidialogHandler.createDialog("Enter Device Group Name", "Save", "Cancel", view, new EditText[] { editText }, () => { onOk(editText.Text); });
        }

        /// <summary>
        /// Show QR Code scanner
        /// </summary>
        public void showQRCodeScanner()
        {
            QRCodeScannerActivity scanner = new QRCodeScannerActivity(Activity, false);
            scanner.scanOnce();
        }

        /// <summary>
        /// Show token dialog
        /// </summary>
        public void showTokenDialog()
        {
            Activity.RunOnUiThread(() =>
            {
                // Authenticated users enter only the key (one field, HomeKeyDialog1); others also
                // give email and nickname (three fields, HomeKeyDialog2). The array length follows
                // that count, and index 0 is always the key field.
                bool isAuthed = Initializer.uipreferenceHandler.getBool("is_authed");
                int count = isAuthed ? 1 : 3;

                View view = isAuthed ? Activity.LayoutInflater.Inflate(Resource.Layout.HomeKeyDialog1, null) : Activity.LayoutInflater.Inflate(Resource.Layout.HomeKeyDialog2, null);
                view.FindViewById<TextView>(Resource.Id.TextCaption).Text = "To get the key from the thermostat press the set point up button, then the set point down button, then the fan button, then the on/off button.";
                EditText keyEdit = view.FindViewById<EditText>(Resource.Id.EditTextKey);

                EditText[] array = new EditText[count];
                array[0] = keyEdit;
                // These getters read the fields when the room handler invokes them, not now; email
                // and nickname stay null for authenticated users.
                System.Func<string> key = () => keyEdit.Text;
                System.Func<string> nickname = null; ;
                System.Func<string> email = null;

                if (!isAuthed)
                {
                    EditText emailEdit = view.FindViewById<EditText>(Resource.Id.EditTextEmail);
                    EditText nicknameEdit = view.FindViewById<EditText>(Resource.Id.EditTextNickname);
                    nickname = () => nicknameEdit.Text;
                    email = () => emailEdit.Text;

                    array[1] = emailEdit;
                    array[2] = nicknameEdit;
                }

                Initializer.roomHandler.onAddRoomClicked(key, email, nickname, view, array);
            });
        }

        /// <summary>
        /// Display room data on screen
        /// </summary>
        /// <param name="roomData"></param>
        public void displayRoomData(List<KeyRoomPropertyData> roomData)
        {
			// Returns before any UI work when rooms are not loaded. Several rooms swap in the
			// two-line property/room title; none shows an error asking the user to add a home;
			// exactly one keeps the plain title.
			if (Initializer.roomHandler.AllRooms == null) { return; }
			Activity.RunOnUiThread(() =>
			{
				if (Initializer.roomHandler.AllRooms.Length > 1)
				{
					MainActivity.title.Visibility = ViewStates.Gone;
					MainActivity.propTitle.Visibility = ViewStates.Visible;
				}
				else if (Initializer.roomHandler.AllRooms.Length == 0)
				{
					Initializer.uidialogHandler.message("Error", "It appears you are not authenticated to any homes. Please select the + button to add a home", false, null);
				}
				else
				{
					MainActivity.propTitle.Visibility = ViewStates.Gone;
					MainActivity.title.Visibility = ViewStates.Visible;
				}
				// Picker entries are room names in AllRooms order, so the tapped index e.Which
				// indexes AllRooms directly. The picked room becomes CurrentRoom, and then the
				// device list and table are rebuilt.
				MainActivity.builder.SetItems(Initializer.roomHandler.AllRooms.Select(r => r.RoomName).ToArray(), (sender, e) =>
				{
					Initializer.roomHandler.onRoomChanged(e.Which);
					RoomHandler.CurrentRoom = Initializer.roomHandler.AllRooms[e.Which];
					Initializer.devicesViewHandler.setDeviceList();
					MainActivity.propTitle.Text = RoomHandler.CurrentRoom.PropertyName + "\n" + RoomHandler.CurrentRoom.RoomName + " ▼";
					resetTable();
				});
			});
        }
    }
}
