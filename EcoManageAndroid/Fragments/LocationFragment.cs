/*
 * Lets the user keep one geofenced home (a latitude, longitude and radius) per room, shows every
 * stored home on a map, and rewrites the rooms' shadow profiles whenever homes or the geolocation
 * switch change. setUIElements finds the views and adds the map fragment, setUIEvents wires the
 * handlers, and OnMapReady stores the map and draws the homes through setupMapStuff. Homes are
 * stored as RoomLocationData rows, with the radius in meters and shown in feet, and the seek bars
 * hold feet minus 1000. A save first writes the row, then calls setProfilesToForced, and, when
 * geolocation is on, stops and restarts both background services.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Graphics;
using Android.Locations;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidLibs;
using CrossSQL;
using CrossSQL.SQLTables;
using ZalvaDor;
using ZalvaDor.MobileRoomViewModels;
using EcoManageLibs;
using EcoManageLibs.Backend;
using Geofence.Plugin;
using Java.Util;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;

namespace EcoManageAndroid.Fragments
{
	public class LocationFragment : BaseFragment, IOnMapReadyCallback, GoogleMap.IOnMapLongClickListener, ConnectionHandler
	{
		/// <summary>
		/// Set to the latest instance in OnCreateView; the static setProfilesToForced passes it as
		/// the connection handler for the profile uploads.
		/// </summary>
		public static LocationFragment self;

		private MapFragment mapView;
		GoogleMap map;
		List<RoomLocationData> locationDatas;
		private EditText addressSearch;
		private TextView radiusText;
		private TextView addressText;
		private ImageView addressEditPencil;
		private ImageView radiusEditPencil;
		private Button addressSearchClear;
		private Switch geoEnabledSwitch;
		private CheckBox geoEnabledCheckBox;
		private CheckBox notificationEnabledCheckBox;
		private LinearLayout sectionOne;
		private LinearLayout sectionTwo;
		private LinearLayout sectionTwoConfirm;
		private LinearLayout sectionThree;
		private LinearLayout addressLayout;
		private LinearLayout radiusLayout;
		private TextView cancelAddress;
		private TextView saveAddress;
		private TextView cancelRadius;
		private TextView saveRadius;
		private TextView updateRadiusText;
		private TextView cancelAddressConfirm;
		private TextView saveAddressConfirm;
		/// <summary>
		/// Coordinates of the last successful address search; handleAddressChange reads them when
		/// the confirm section's save is tapped.
		/// </summary>
		private LatLng newAddress;
		SeekBar radiusBar;
		MarkerOptions options;

		/// <summary>
		/// False until setupMapStuff has centred the camera on the current room's home; choosing
		/// another room resets it so the next redraw recentres and refills the labels.
		/// </summary>
		bool initialLoad = false;
		/// <summary>
		/// True while setUIElements sets the switch from preferences; the geo and notification
		/// handlers do nothing while it is set.
		/// </summary>
		bool initializingCheckboxes = false;

		public static LocationFragment NewInstance()
		{
			// Creates the fragment with an empty argument bundle.
			var frag1 = new LocationFragment { Arguments = new Bundle() };

			return frag1;
		}
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			self = this;
			base.OnCreateView(inflater, container, savedInstanceState);

			return inflater.Inflate(global::EcoManageAndroid.Resource.Layout.activity_locations, container, false);
		}

		public override void OnDestroy()
		{
			base.OnDestroy();
			// Hides the property and room title that setUIEvents shows when there is more than one
			// room.
			MainActivity.propTitle.Visibility = ViewStates.Gone;
		}

		/// <summary>
		/// Divides the arc length by the earth radius to get radians, then converts to degrees; for
		/// example 10 miles gives 10 / 3960 * 57.2958 ≈ 0.1447 degrees of latitude.
		/// </summary>
		public static double MilesToLatitudeDegrees(double miles)
		{
			double earthRadius = 3960.0; // in miles
			double radiansToDegrees = 180.0 / Math.PI;
			return (miles / earthRadius) * radiansToDegrees;
		}

		protected override void setUIElements()
		{
			// The map is a child fragment added to map_layout_group; OnMapReady runs once it is
			// loaded, and only then is the map field set.
			mapView = MapFragment.NewInstance();
			Activity.FragmentManager.BeginTransaction().Add(Resource.Id.map_layout_group, mapView).Commit();
			mapView.GetMapAsync(this);

			// Find controls.
			addressSearch = Activity.FindViewById<EditText>(Resource.Id.search_address);
			geoEnabledSwitch = Activity.FindViewById<Switch>(Resource.Id.geolocate_checkbox);
			// Initialize checkboxes.
			initializingCheckboxes = true;
			// Restores the saved switch state while the guard flag is set.
			geoEnabledSwitch.Checked = Initializer.uipreferenceHandler.getBool("geolocation_checkbox");

			addressText = Activity.FindViewById<TextView>(Resource.Id.address_label);
			radiusText = Activity.FindViewById<TextView>(Resource.Id.radius_label);
			addressEditPencil = Activity.FindViewById<ImageView>(Resource.Id.address_edit_pencil);
			radiusEditPencil = Activity.FindViewById<ImageView>(Resource.Id.radius_edit_pencil);
			updateRadiusText = Activity.FindViewById<TextView>(Resource.Id.update_radius_label);
			cancelAddress = Activity.FindViewById<TextView>(Resource.Id.search_cancel);
			saveAddress = Activity.FindViewById<TextView>(Resource.Id.search_save_address);
			cancelAddressConfirm = Activity.FindViewById<TextView>(Resource.Id.search_address_cancel);
			saveAddressConfirm = Activity.FindViewById<TextView>(Resource.Id.search_address_save);
			cancelRadius = Activity.FindViewById<TextView>(Resource.Id.update_radius_cancel);
			saveRadius = Activity.FindViewById<TextView>(Resource.Id.update_radius_save);
			addressSearchClear = Activity.FindViewById<Button>(Resource.Id.search_clear);
			sectionOne = Activity.FindViewById<LinearLayout>(Resource.Id.section_one);
			sectionTwo = Activity.FindViewById<LinearLayout>(Resource.Id.section_two);
			sectionTwoConfirm = Activity.FindViewById<LinearLayout>(Resource.Id.section_two_confirm);
			sectionThree = Activity.FindViewById<LinearLayout>(Resource.Id.section_three);
			addressLayout = Activity.FindViewById<LinearLayout>(Resource.Id.address_layout);
			radiusLayout = Activity.FindViewById<LinearLayout>(Resource.Id.radius_layout);
			radiusBar = Activity.FindViewById<SeekBar>(Resource.Id.radius_bar);

			initializingCheckboxes = false;
		}

		protected override void setUIEvents()
		{
			// The room picker lists room names in AllRooms order, so e.Which is also the index
			// into AllRooms. Choosing a room makes it current, refreshes the devices and title,
			// and redraws the map centred on that room's home.
			MainActivity.builder.SetItems(Initializer.roomHandler.AllRooms.Select(r => r.RoomName).ToArray(), (sender, e) =>
			{
				RoomHandler.CurrentRoom = Initializer.roomHandler.AllRooms[e.Which];
				Initializer.devicesViewHandler.setDeviceList();
				Initializer.roomHandler.onRoomChanged(e.Which);
				MainActivity.propTitle.Text = RoomHandler.CurrentRoom.PropertyName + "\n" + RoomHandler.CurrentRoom.RoomName + " ▼";
				initialLoad = false;
				setupMapStuff();
			});
			// The property and room title is only shown when there is more than one room to choose
			// from.
			if (Initializer.roomHandler.AllRooms.Length > 1)
			{
				MainActivity.title.Visibility = ViewStates.Gone;
				MainActivity.propTitle.Visibility = ViewStates.Visible;
				MainActivity.propTitle.Text = RoomHandler.CurrentRoom.PropertyName + "\n" + RoomHandler.CurrentRoom.RoomName + " ▼";
			}
			addressSearch.EditorAction += (sender, args) => {
				// Identifier of the action. This will be either the identifier you supplied,
				// or EditorAction.Unspecified if at the user pressed a generic button like
				// Go, Search, Send or Done.
				ImeAction actionId = args.ActionId;

				// If the action is a key-up event on the return key, or if the action is the
				// done button, search.
				KeyEvent keyEvent = args.Event;
				// Starts a search on the keyboard's Done, Search or Go action, or on an Enter
				// key-down event.
				if (actionId == ImeAction.Done
					|| actionId == ImeAction.Search
					|| actionId == ImeAction.Go
					|| (keyEvent.Action == KeyEventActions.Down
						&& keyEvent.KeyCode == Keycode.Enter))
				{
					handleAddressSearch(addressSearch.Text);
				}
			};

			geoEnabledSwitch.CheckedChange += delegate
			{
				handleGeoEnabled(geoEnabledSwitch.Checked);
			};

			// The layout uses four sections: one is the summary, two is address search,
			// two-confirm is the accept step after a search, and three edits the radius. Tapping
			// the address switches to search, prefilled with the current address.
			addressText.Click += delegate {
				sectionOne.Visibility = ViewStates.Gone;
				sectionTwo.Visibility = ViewStates.Visible;
				addressSearch.Text = addressText.Text;
			};

			addressEditPencil.Click += delegate
			{
				sectionOne.Visibility = ViewStates.Gone;
				sectionTwo.Visibility = ViewStates.Visible;
				addressSearch.Text = addressText.Text;
			};

			radiusText.Click += delegate
			{
				sectionOne.Visibility = ViewStates.Gone;
				sectionThree.Visibility = ViewStates.Visible;

				SQLActions2.query<RoomLocationData>("SELECT * FROM RoomLocationData").ToArray();

				// Reads the feet back from the label text; for example "1500 foot radius" splits
				// to 1500, which sets the seek bar to 500.
				var feet = Convert.ToInt32(radiusText.Text.Split(' ')[0]);

				radiusBar.Progress = feet - 1000;
			};

			radiusEditPencil.Click += delegate {
				sectionOne.Visibility = ViewStates.Gone;
				sectionThree.Visibility = ViewStates.Visible;

				SQLActions2.query<RoomLocationData>("SELECT * FROM RoomLocationData").ToArray();

				var feet = Convert.ToInt32(radiusText.Text.Split(' ')[0]);

				radiusBar.Progress = feet - 1000;
			};
			cancelAddress.Click += delegate {
				resetSections();
			};
			saveAddress.Click += delegate
			{
				handleAddressSearch(addressSearch.Text);
			};
			// Cancelling after a search clears the temporary marker by redrawing the map from the
			// stored homes.
			cancelAddressConfirm.Click += delegate
			{
				resetSections();
				map.Clear();
				setupMapStuff();
			};
			saveAddressConfirm.Click += delegate
			{
				handleAddressChange();
			};

			cancelRadius.Click += delegate
			{
				resetSections();
			};
			addressSearchClear.Click += delegate
			{
				addressSearch.Text = "";
			};
			// Saves the seek bar radius for the current room's first stored home, converting feet
			// to meters. If the room has no home, no row is written, but the label still shows the
			// new value.
			saveRadius.Click += delegate
			{
				var room = RoomHandler.CurrentRoom;

				var homeLocations = SQLActions2.query<RoomLocationData>("SELECT * FROM RoomLocationData WHERE SESInfoID = ? AND RoomID = ?", room.SESInfoID, room.RoomID).ToArray();
				if (homeLocations.Length != 0)
				{
					var homeLocation = homeLocations[0];
					homeLocation.Radius = ZalvaDor.Methods.feetToMeters(radiusBar.Progress + 1000);
					SQLActions2.update(homeLocation);
				}
				var locationAddresses = SQLActions2.query<RoomLocationAddress>("SELECT * FROM `RoomLocationAddress` WHERE `SESInfoID` = ? AND `RoomID` = ?", room.SESInfoID, room.RoomID).ToArray();
				setProfilesToForced();
				// Only when geolocation is on are the services stopped and started again, in this
				// order, after the home data changed.
				if (Initializer.uipreferenceHandler.getBool("geolocation_checkbox"))
				{
					MainApplication.stopService(true);
					MainApplication.stopBroadcastService();
					MainApplication.startBroadcastService();
					MainApplication.startService();
				}

				// The seek bar runs from 0, so progress 0 means 1000 feet; progress 2000 gives
				// "3000 foot radius".
				radiusText.Text = ((radiusBar.Progress) + 1000).ToString() + " foot radius";
				resetSections();
				setupMapStuff();
			};

			// Keeps the radius editor's label in step with the seek bar, in the same
			// feet-plus-1000 scale.
			radiusBar.ProgressChanged += delegate
			{
				Activity.RunOnUiThread(() => {
					updateRadiusText.Text = ((radiusBar.Progress) + 1000).ToString() + " Ft";
				});
			};
		}

		/// <summary>
		/// Returns to the summary section and hides the search, confirm and radius sections.
		/// </summary>
		void resetSections() {
			sectionOne.Visibility = ViewStates.Visible;
			sectionTwo.Visibility = ViewStates.Gone;
			sectionTwoConfirm.Visibility = ViewStates.Gone;
			sectionThree.Visibility = ViewStates.Gone;
		}

		/// <summary>
		/// Saves the switch state and updates the profiles first. If no home exists anywhere and
		/// the switch was turned on, it prompts for one, and the OK button starts setHome; it then
		/// returns with the map hidden and the preference left on.
		/// </summary>
		void handleGeoEnabled(bool enabled)
		{
			if (!initializingCheckboxes)
			{
				Initializer.uipreferenceHandler.setBool("geolocation_checkbox", enabled);
				setProfilesToForced();
				if (SQLActions2.query<RoomLocationData>("SELECT * FROM RoomLocationData").ToArray().Length == 0 && enabled)
				{
					AndroidMethods.message("Home Location Needed", "Before Geolocation is enabled, you must set at least one Home.", "OK", Activity, (sender, e) =>
					{
						setHome();
					}, false);
					return;
				}
				// Turning on shows the map and detail rows and starts both services; turning off
				// hides them and stops only the main service.
				if (enabled)
				{
					mapView.View.Visibility = ViewStates.Visible;
					addressLayout.Visibility = ViewStates.Visible;
					radiusLayout.Visibility = ViewStates.Visible;
					MainApplication.startBroadcastService();
					MainApplication.startService();
				}
				else
				{
					mapView.View.Visibility = ViewStates.Gone;
					addressLayout.Visibility = ViewStates.Gone;
					radiusLayout.Visibility = ViewStates.Gone;
					MainApplication.stopService(true);
				}
			}
		}

		/// <summary>
		/// Stores the notification preference; turning it on restarts both services in the same
		/// stop-then-start order used after saves.
		/// </summary>
		void handleNotificationEnabled(bool enabled)
		{
			if (!initializingCheckboxes)
			{
				Initializer.uipreferenceHandler.setBool("geolocation_notifications", enabled);
				if (enabled)
				{
					MainApplication.stopService(true);
					MainApplication.stopBroadcastService();
					MainApplication.startBroadcastService();
					MainApplication.startService();
				}
			}
		}

		/// <summary>
		/// Relies on newAddress, which handleAddressSearch sets before it shows the confirm
		/// section. The label is always updated to the reverse-geocoded address, but nothing is
		/// stored when either coordinate is exactly 0.
		/// </summary>
		void handleAddressChange()
		{
			var rooms = SQLActions.query<KeyRoomPropertyData>("SELECT * FROM KeyRoomPropertyData").ToArray();
			var position = new Position();
			position.Latitude = newAddress.Latitude;
			position.Longitude = newAddress.Longitude;
			addressText.Text = reverseGeoCode(new LatLng(newAddress.Latitude, newAddress.Longitude));
			if (newAddress.Latitude != 0 && newAddress.Longitude != 0)
			{
				var room = RoomHandler.CurrentRoom;
				var homeLocations = SQLActions2.query<RoomLocationData>("SELECT * FROM RoomLocationData WHERE SESInfoID = ? AND RoomID = ?", room.SESInfoID, room.RoomID).ToArray();
				// Updates the room's first stored home, or inserts one using the seek bar's
				// current radius.
				if (homeLocations.Length != 0)
				{
					var homeLocation = homeLocations[0];
					homeLocation.Latitude = newAddress.Latitude;
					homeLocation.Longitude = newAddress.Longitude;
					SQLActions2.update(homeLocation);
				}
				else
				{
					SQLActions2.insert(new RoomLocationData()
					{
						RoomID = room.RoomID,
						SESInfoID = room.SESInfoID,
						Latitude = newAddress.Latitude,
						Longitude = newAddress.Longitude,
						Radius = ZalvaDor.Methods.feetToMeters(radiusBar.Progress + 1000)
					});
				}
				var locationAddresses = SQLActions2.query<RoomLocationAddress>("SELECT * FROM `RoomLocationAddress` WHERE `SESInfoID` = ? AND `RoomID` = ?", room.SESInfoID, room.RoomID).ToArray();
				setProfilesToForced();
				if (Initializer.uipreferenceHandler.getBool("geolocation_checkbox"))
				{
					MainApplication.stopService(true);
					MainApplication.stopBroadcastService();
					MainApplication.startBroadcastService();
					MainApplication.startService();
				}
			}
			// Always returns to the summary and redraws the map from the database, whether or not
			// anything was stored.
			resetSections();
			setupMapStuff();
		}

		/// <summary>
		/// Sets a home at the device's current position. getLocation is an async lambda: it waits
		/// up to 10 seconds for a fix, stores it in the captured position, and then runs the passed
		/// continuation, which opens the dialog with that position.
		/// </summary>
		void setHome()
		{
			var rooms = SQLActions.query<KeyRoomPropertyData>("SELECT * FROM KeyRoomPropertyData").ToArray();
			Position position = null;
			Action<Action> getLocation = async action => {
				try
				{
					position = await CrossGeolocator.Current.GetPositionAsync(timeoutMilliseconds: 10000);

					// A null position ends the attempt with no message; a thrown exception, such
					// as a timeout or disabled location services, shows the error dialog.
					if(position != null)
					{
						action.Invoke();
					}
				}
				catch(Exception)
				{
					AndroidMethods.message("Error", "Failed to get current location. Please make sure Location Services are turned on and try again.", "OK", Activity, false);
				}
			};

			// Without any room rows the dialog cannot be filled, so an error is shown.
			if (rooms.Length != 0)
			{
				getLocation(() =>
				{
					showSetHomeDialog(Activity, rooms, position);
				});
			}
			else
			{
				AndroidMethods.message("Error", "No room data has been obtained.", "OK", Activity, false);
			}
		}

		/// <summary>
		/// The action bar and swipe overrides do nothing on this screen.
		/// </summary>
		protected override void clearActionBarEvents()
		{
		}

		public override void handleSwipeDown()
		{
		}

		public override void handleSwipeUp()
		{
		}

		/// <summary>
		/// Geocodes the text, asking for up to 5 matches and using only the first. It centres at
		/// zoom 14, drops a temporary marker and moves to the confirm section. An IOException
		/// leaves the list empty, so it is reported the same way as no match. The keyboard is
		/// hidden in every case, even for empty text.
		/// </summary>
		void handleAddressSearch(string text)
		{
			if (map != null && text != null && text != "")
			{
				var geocoder = new Geocoder(Activity, Locale.Default);
				var addresses = new List<Address>();
				try
				{
					addresses = geocoder.GetFromLocationName(text, 5).ToList();
				}
				catch (Java.IO.IOException)
				{
				}
				if (addresses.Count > 0)
				{
					var address = addresses[0];

					newAddress = new LatLng(address.Latitude, address.Longitude);
					map.MoveCamera(CameraUpdateFactory.NewLatLngZoom(newAddress, 14.0f));

					options = new MarkerOptions();
					options.SetPosition(newAddress);
					map.AddMarker(options);
					sectionTwo.Visibility = ViewStates.Gone;
					sectionTwoConfirm.Visibility = ViewStates.Visible;
				}
				else
				{
					AndroidMethods.message("Cannot find that address", "Please verify the address or zip code,  or make sure you are connected to the internet, and try again.", "OK", Activity, false);
				}
			}
			AndroidMethods.hideKeyboard(Activity, addressSearch);
		}

		/// <summary>
		/// Clears the map and redraws it from RoomLocationData. The map must already be set, so
		/// this only runs from OnMapReady or from handlers that can fire after it. The camera,
		/// radius and address fields are filled from the current room's home only on the first draw
		/// after a load or room change.
		/// </summary>
		private void setupMapStuff()
		{
			map.Clear();
			locationDatas = SQLActions2.query<RoomLocationData>("SELECT * FROM RoomLocationData").ToList();
			var currentLD = SQLActions2.query<RoomLocationData>("SELECT * FROM RoomLocationData WHERE SESInfoID = ? AND RoomID = ?", RoomHandler.CurrentRoom.SESInfoID, RoomHandler.CurrentRoom.RoomID).ToArray();

			var locationCount = locationDatas.Count;
			if (locationCount > 0)
			{
				map.MyLocationEnabled = true;

				if (!initialLoad && currentLD.Length > 0)
				{
					initialLoad = true;
					map.MoveCamera(CameraUpdateFactory.NewLatLngZoom(new LatLng(currentLD[0].Latitude, currentLD[0].Longitude), 13.0f));

					radiusText.Text = ZalvaDor.Methods.metersToFeet(currentLD[0].Radius).ToString() + " foot radius";
					// Turns the stored meters back into feet and shifts them into the seek bar
					// range; a 1500 foot radius gives progress 500.
					radiusBar.Progress = ZalvaDor.Methods.metersToFeet(currentLD[0].Radius) - 1000;

					LatLng tempAddress = new LatLng(currentLD[0].Latitude, currentLD[0].Longitude);

					addressText.Text = reverseGeoCode(tempAddress);
					addressSearch.Text = reverseGeoCode(tempAddress);
				}

				// Every stored home gets a marker titled with its property and room, plus a filled
				// blue circle of its radius in meters at alpha 100 of 255. Homes with no matching
				// KeyRoomPropertyData row are not drawn.
				for (var i = 0; i < locationCount; i++)
				{
					var locationData = locationDatas[i];
					var location = new LatLng(locationData.Latitude, locationData.Longitude);

					options = new MarkerOptions();

					var tempRooms = SQLActions.query<KeyRoomPropertyData>("SELECT * FROM KeyRoomPropertyData WHERE SESInfoID = ? AND RoomID = ?", locationData.SESInfoID, locationData.RoomID).ToArray();

					if (tempRooms.Length != 0) {
						options.SetTitle(tempRooms[0].PropertyName);
						options.SetSnippet(tempRooms[0].RoomName);
						options.SetPosition(location);
						map.AddMarker(options);
						map.AddCircle(new CircleOptions()
							.InvokeCenter(location)
							.InvokeRadius(locationData.Radius)
							.InvokeStrokeWidth(0)
							.InvokeFillColor(new Color(0, 0, 255, 100)));
					}
				}
			}
		}

		/// <summary>
		/// Builds the set-home dialog for the given rooms and position; rooms must hold at least
		/// one entry, because its first element sets the starting radius. OK writes the home with
		/// radius (progress + 1000) feet in meters, updates the profiles, restarts the services
		/// when geolocation is on, and then calls onComplete if one was given.
		/// </summary>
		public static void showSetHomeDialog(Activity activity, KeyRoomPropertyData[] rooms, Position position, Action onComplete = null)
		{
			var view = activity.LayoutInflater.Inflate(Resource.Layout.dialog_set_home, null);
			var roomSpinner = view.FindViewById<Spinner>(Resource.Id.room_spinner);
			var homeResultText = view.FindViewById<TextView>(Resource.Id.home_result_text);
			var radiusLayout = view.FindViewById<LinearLayout>(Resource.Id.radius_layout);
			var radiusLabel = view.FindViewById<TextView>(Resource.Id.radius_label);
			var radiusSeek = view.FindViewById<SeekBar>(Resource.Id.radius_seek);

			var homeLocations = SQLActions2.query<RoomLocationData>("SELECT * FROM RoomLocationData WHERE SESInfoID = ? AND RoomID = ?", rooms[0].SESInfoID, rooms[0].RoomID).ToArray();
			if (homeLocations.Length != 0)
			{
				activity.RunOnUiThread(()=>{
					radiusSeek.Progress = ZalvaDor.Methods.metersToFeet(homeLocations[0].Radius) - 1000;
				});
			}

			activity.RunOnUiThread(()=>{
				radiusLayout.Visibility = ViewStates.Visible;
				homeResultText.Text = "Please choose what home to set this location for and a radius.";
				radiusLabel.Text = ((radiusSeek.Progress) + 1000).ToString() + " Ft";

				var adapter = new ArrayAdapter<String>(activity, global::Android.Resource.Layout.SimpleSpinnerItem, rooms.Select(d => d.PropertyName + ": " + d.RoomName).ToArray());
				roomSpinner.Adapter = adapter;
			});

			// Picking another room loads that room's stored radius into the seek bar, if the room
			// has a home.
			roomSpinner.ItemSelected += (b, d) => {

				if (roomSpinner.SelectedItemPosition < rooms.Length)
				{
					var homes = SQLActions2.query<RoomLocationData>("SELECT * FROM RoomLocationData WHERE SESInfoID = ? AND RoomID = ?", rooms[roomSpinner.SelectedItemPosition].SESInfoID, rooms[roomSpinner.SelectedItemPosition].RoomID).ToArray();
					if (homes.Length != 0)
					{
						activity.RunOnUiThread(()=>{
							radiusSeek.Progress = ZalvaDor.Methods.metersToFeet(homes[0].Radius) - 1000;
						});
					}
				}
			};
			radiusSeek.ProgressChanged += delegate {
				activity.RunOnUiThread(()=>{
					radiusLabel.Text = ((radiusSeek.Progress) + 1000).ToString() + " Ft";
				});
			};

			DialogBuilder.createDialog(activity, "Select A Home", "Cancel", "OK", view, null, (b, d) => {
				// The home is saved for the spinner's selected room, updating its first existing
				// row or inserting a new one.
				var room = rooms[roomSpinner.SelectedItemPosition];

				var existingLocations = SQLActions2.query<RoomLocationData>("SELECT * FROM RoomLocationData WHERE SESInfoID = ? AND RoomID = ?", room.SESInfoID, room.RoomID).ToArray();
				if (existingLocations.Length != 0)
				{
					var homeLocation = existingLocations[0];
					homeLocation.Latitude = position.Latitude;
					homeLocation.Longitude = position.Longitude;
					homeLocation.Radius = Methods.feetToMeters(radiusSeek.Progress + 1000);
					SQLActions2.update(homeLocation);
				}
				else
				{
					SQLActions2.insert(new RoomLocationData()
					{
						RoomID = room.RoomID,
						SESInfoID = room.SESInfoID,
						Latitude = position.Latitude,
						Longitude = position.Longitude,
						Radius = Methods.feetToMeters(radiusSeek.Progress + 1000)
					});
				}

				var geolocationEnabled = Initializer.uipreferenceHandler.getBool("geolocation_checkbox");
				setProfilesToForced();
				if (geolocationEnabled)
				{
					MainApplication.stopService(true);
					MainApplication.stopBroadcastService();
					MainApplication.startBroadcastService();
					MainApplication.startService();
				}

				if (onComplete != null) {
					onComplete.Invoke();
				}
			}, false);
		}

		/// <summary>
		/// Does nothing when there are no homes. Otherwise it builds one OR clause per home; two
		/// homes give "(SESInfoID = ? AND RoomID = ?) OR (SESInfoID = ? AND RoomID = ?)" with four
		/// arguments in the same order. Only slot 1 and slot 2 profiles are kept.
		/// </summary>
		public static void setProfilesToForced()
		{
			var geo = Initializer.uipreferenceHandler.getBool("geolocation_checkbox");
			// Set profiles
			var homeLocations = SQLActions2.query<RoomLocationData>("SELECT * FROM RoomLocationData").ToArray();
			var query = "SELECT * FROM ShadowProfiles WHERE ";
			var queryArgs = new List<object>();

			var locationCount = homeLocations.Length;

			if (locationCount < 1)
			{
				return;
			}

			for (var i = 0; i < locationCount; i++)
			{
				var locationData = homeLocations[i];
				query = query + "(SESInfoID = ? AND RoomID = ?)";
				queryArgs.Add(locationData.SESInfoID);
				queryArgs.Add(locationData.RoomID);
				if (i < homeLocations.Length - 1)
				{
					query += " OR ";
				}
			}

			// For each profile, both forced flags are cleared and their override flags set. With
			// geolocation on, slot 2 profiles also get the four recovery and setback limits set to
			// 0 with overrides on. shouldAdd is true when any of these values or overrides
			// differed from what was stored.
			var shadowProfiles = SQLActions.query<ShadowProfiles>(query, queryArgs.ToArray()).Where(p => p.Slot == 1 || p.Slot == 2).ToArray();
			var profilesByIDs = new List<List<ShadowProfiles>>();
			if (shadowProfiles.Length != 0)
			{
				foreach (var profile in shadowProfiles)
				{
					var shouldAdd = false;
					var oldForced = profile.RoomID3;
					var oldForcedOverride = profile.RoomID3_override;
					var oldUnoccupied = profile.OptionBits5;
					var oldUnoccupiedOverride = profile.OptionBits5_override;
					if (profile.Slot == 1)
					{
						profile.RoomID3 = MobileRoomViewModel.setForcedOccupied(profile.RoomID3, false);
						profile.OptionBits5 = MobileRoomViewModel.setForcedUnoccupied(profile.OptionBits5, false);
					}
					else if (profile.Slot == 2)
					{
						profile.RoomID3 = MobileRoomViewModel.setForcedOccupied(profile.RoomID3, false);
						profile.OptionBits5 = MobileRoomViewModel.setForcedUnoccupied(profile.OptionBits5, false);
						if(geo) {
							if(profile.RecoveryTimeLimit != 0 || profile.SetbackLimit != 0 || profile.DeepSetbackRecoveryTimeLimit != 0 || profile.DeepSetbackLimit != 0 || !profile.RecoveryTimeLimit_override || !profile.SetbackLimit_override || !profile.DeepSetbackRecoveryTimeLimit_override || !profile.DeepSetbackLimit_override ) {
								shouldAdd = true;
							}
							profile.RecoveryTimeLimit = 0;
							profile.SetbackLimit = 0;
							profile.DeepSetbackRecoveryTimeLimit = 0;
							profile.DeepSetbackLimit = 0;

							profile.RecoveryTimeLimit_override = true;
							profile.SetbackLimit_override = true;
							profile.DeepSetbackRecoveryTimeLimit_override = true;
							profile.DeepSetbackLimit_override = true;
						}
					}

					profile.RoomID3_override = true;
					profile.OptionBits5_override = true;

					if (!oldForcedOverride || !oldUnoccupiedOverride || oldForced != profile.RoomID3 || oldUnoccupied != profile.OptionBits5)
					{
						shouldAdd = true;
					}

					var check = new Action(() => {
						if (shouldAdd)
						{
							var profileArray = new List<ShadowProfiles>();
							profileArray.Add(profile);
							profilesByIDs.Add(profileArray);
						}
					});
					// Profiles are grouped by RoomID and SESInfoID. A profile joins an existing
					// group for its room even when unchanged, but starts a new group only when
					// shouldAdd is true. Each group is then sent in one setShadowProfiles call.
					if (profilesByIDs.Count < 1)
					{
						check();
					}
					else
					{
						var alreadyAdded = false;
						var profilesByIDsLength = profilesByIDs.Count;
						for (var i = 0; i < profilesByIDsLength; i++)
						{
							var tempArray = profilesByIDs[i];
							if (tempArray[0].RoomID == profile.RoomID && tempArray[0].SESInfoID == profile.SESInfoID)
							{
								alreadyAdded = true;
								profilesByIDs[i].Add(profile);
							}
						}
						if (!alreadyAdded)
						{
							check();
						}
					}

					// Only changed profiles are written back to the local database.
					if (shouldAdd) {
						SQLActions.update(profile);
					}
				}

				foreach (var profileArray in profilesByIDs)
				{
					MobileRoomViewModel.setShadowProfiles(RoomHandler.keyHash, Initializer.deviceHandler.shadowSQLToJSON(profileArray.ToArray()), self);
				}
			}
		}

		/// <summary>
		/// Walks the slot 1 and 2 profiles. With geolocation on, a slot 2 profile whose limits or
		/// overrides differ from the zeroed form, and whose room has no home, triggers the
		/// missing-home message, shown at most once per call.
		/// </summary>
		private void checkGeolocationForcedDiff()
		{
			var geo = Initializer.uipreferenceHandler.getBool("geolocation_checkbox");
			var shown = false;
			var shadowProfiles = SQLActions.query<ShadowProfiles>("SELECT * FROM ShadowProfiles").Where(p => p.Slot == 1 || p.Slot == 2).ToArray();
			foreach (var profile in shadowProfiles)
			{
				var forcedOccupied = MobileRoomViewModel.parseIsForcedOccupied(profile.RoomID3);
				var homeLocations = SQLActions2.query<RoomLocationData>("SELECT * FROM RoomLocationData WHERE SESInfoID = ? AND RoomID = ?", profile.SESInfoID, profile.RoomID).ToArray();

				if (geo && profile.Slot == 2)
				{
					if (profile.RecoveryTimeLimit != 0 || profile.SetbackLimit != 0 || profile.DeepSetbackRecoveryTimeLimit != 0 || profile.DeepSetbackLimit != 0 || !profile.RecoveryTimeLimit_override || !profile.SetbackLimit_override || !profile.DeepSetbackRecoveryTimeLimit_override || !profile.DeepSetbackLimit_override )
					{
						if (homeLocations.Length == 0 && !shown)
						{
							shown = true;
							Initializer.uidialogHandler.message("Home Location Missing", "It appears that a home location is missing for a home that you are authenticated to. You may select and hold a location on the map to set that as a home location.", false, null);
						}
					}
				}
			}
		}

		/// <summary>
		/// Shows or hides the map and detail rows to match the switch, then stores the map, listens
		/// for long presses and draws the homes.
		/// </summary>
		public void OnMapReady(GoogleMap googleMap)
		{
			if (geoEnabledSwitch.Checked)
			{
				mapView.View.Visibility = ViewStates.Visible;
				addressLayout.Visibility = ViewStates.Visible;
				radiusLayout.Visibility = ViewStates.Visible;
			}
			else
			{
				mapView.View.Visibility = ViewStates.Gone;
				addressLayout.Visibility = ViewStates.Gone;
				radiusLayout.Visibility = ViewStates.Gone;
			}

			map = googleMap;
			map.SetOnMapLongClickListener(this);
			setupMapStuff();
		}

		/// <summary>
		/// Recentres on the first home loaded by setupMapStuff, so it needs at least one stored
		/// home.
		/// </summary>
		public void adjustMap(Single zoom)
		{
			map.MoveCamera(CameraUpdateFactory.NewLatLngZoom(new LatLng(locationDatas[0].Latitude, locationDatas[0].Longitude), zoom));
		}

		/// <summary>
		/// A long press opens the search section, prefilled with the reverse-geocoded address of
		/// the point; saving then geocodes that text again through handleAddressSearch.
		/// </summary>
		public void OnMapLongClick(LatLng point)
		{
			sectionOne.Visibility = ViewStates.Gone;
			sectionTwo.Visibility = ViewStates.Visible;
			var position = new Position();
			position.Latitude = point.Latitude;
			position.Longitude = point.Longitude;
			addressSearch.Text = reverseGeoCode(point);
		}

		/// <summary>
		/// Returns "" when geocoding throws an IOException or finds nothing. Otherwise it joins the
		/// first result as "FeatureName Thoroughfare, Locality, AdminArea, PostalCode".
		/// </summary>
		public string reverseGeoCode(LatLng point)
		{
			var geocoder = new Geocoder(Activity, Locale.Default);
			var addresses = new List<Address>();
			try
			{
				addresses = geocoder.GetFromLocation(point.Latitude, point.Longitude, 1).ToList();
			}
			catch (Java.IO.IOException)
			{
			}
			if (addresses.Count == 0)
			{
				return "";
			}
			var address = addresses.ElementAt(0);

			return address.FeatureName + " " + address.Thoroughfare + ", " + address.Locality + ", " + address.AdminArea + ", " + address.PostalCode;
		}

		/// <summary>
		/// The ConnectionHandler members do nothing here: the getter always returns an empty string
		/// and the setter discards its value.
		/// </summary>
		public string ErrorMessage
		{
			get{return "";}
			set{}
		}

		public void handleConnectionFinished(Connection connection)
		{
		}

		public void showLoading()
		{
		}

		public void stopLoading()
		{
		}
	}
}
