/*
 * Declares the enums and interfaces that the shared backend uses to reach platform-side code for
 * preferences, dialogs, device display, settings, QR scanning, hashing and geolocation. The
 * platform layers implement these interfaces and the backend calls them. For example, MobileUtils
 * stores user choices through an IUIPreferenceHandler and switches screens through an
 * IUIEsenseHandler, both held on Initializer. The enums pin each member to an explicit integer.
 */
using System;
using System.Collections.Generic;
using CrossSQL;
using SQLTables = CrossSQL.SQLTables;
using ZalvaDor;
using ZalvaDor.JSONObjects;
using ZalvaDor.MobileRoomViewModels;
using EcoManageLibs.Frontend;
using EcoManageLibs.GeolocationInterfaces;
using EcoManageLibs.UIInterfaces;

namespace EcoManageLibs.Backend
{
	/// <summary>
	/// Each member has an explicit integer, so casting to or from int keeps these numbers even if
	/// members are reordered.
	/// </summary>
	public enum GroupType {
		Single = 0,
		Group = 1,
		Color = 2
	}

	public enum DeviceType {
		Thermostat = 0,
		Switch = 1,
		Outlet = 2
	}

	/// <summary>
	/// Picks which setback setting a shadow-profile row edits. It is passed to
	/// IUISettingsHandler.handleShadowProfileRowClick together with that row's bounds and current
	/// value.
	/// </summary>
	public enum SetbackValue {
		SetPoint = 0,
		DefaultMode = 1,
		DayTimeMinutesToUnoccupied = 2,
		NightTimeMinutesToUnoccupied = 3,
		HoursToVacationMode = 4,
		LowestAllowedTemperature = 5,
		HighestAllowedTemperature = 6,
		VacationLowestAllowedTemperature = 7,
		VacationHighestAllowedTemperature = 8,
		DegreesAllowedFromSetPoint = 9,
		VacationDegreesAllowedFromSetPoint = 10,
		MinutesToReturnToSetPoint = 11,
		VacationMinutesToReturnToSetPoint = 12
	}
}

namespace EcoManageLibs.Frontend
{
	public interface IPlatformMethods
	{
		void createHash();
		/// <summary>
		/// Takes the input as a string and returns the result as raw bytes, not as text.
		/// </summary>
		byte[] computeHash(string text);
	}
}

namespace EcoManageLibs
{
	public  interface IUIEsenseHandler
	{
		void goToThermostatView();
	}
}

namespace EcoManageLibs.GeolocationInterfaces
{
	public interface IGeolocationHandler
	{
		/// <summary>
		/// Turns a free-text address into the RoomLocationData row type, so the caller gets back a
		/// value shaped like a cached location record.
		/// </summary>
		SQLTables.RoomLocationData getLatLonFromAddress(string address);
	}
}

namespace EcoManageLibs.UIInterfaces
{
	public enum ToastTime {
		Short  = 0,
		Long = 1
	}

	/// <summary>
	/// Typed key/value storage. MobilePropertyDataHandler writes the keys has_large_pets,
	/// will_control_smart_water and comfort_level through it after the server accepts them.
	/// </summary>
	public interface IUIPreferenceHandler {
		bool getBool(string key);
		string getString(string key);
		int getInt(string key);
		void setBool(string key, bool value);
		void setString(string key, string value);
		void setInt(string key, int value);
	}

	public interface IUIDialogHandler
	{
		/// <summary>
		/// Overloads use optional parameters: when the caller omits them, a dialog is not
		/// cancelable and has no click callback.
		/// </summary>
		void message(String title, String message, bool cancelable = false, Action afterClick = null);
		void message(String title, String message, String button, bool cancelable = false, Action afterClick = null);
		void makeToast(String toast, ToastTime length = ToastTime.Short);
		void createConfirmDialog(String title, String message, String button1, String button2, Action onButton1Click, Action onButton2Click = null, bool cancelable = false);
		/// <summary>
		/// The three-button form makes the second callback required, unlike the two-button form
		/// where it defaults to null.
		/// </summary>
		void createConfirmDialog(String title, String message, String button1, String button2, String button3, Action onButton1Click, Action onButton2Click, Action onButton3Click = null, bool cancelable = false);
		void createCheckboxDialog(String[] titles, String title, String button1, String button2, String button3, Action<int> onButton2Click = null, Action<int> onButton3Click = null);
		void createDialog(String title, String button1, String button2, Object input, object[] textInputs, Action onButton1Click);
		String getDeviceType();
		void checkNetworkConnection();
	}

	public interface IUIVerificationLooper {
		void beginVerificationLoop();

		bool welcomeViewIsActive();
		void launchWelcomeView();
		void dismissWelcomeViews();
	}

	/// <summary>
	/// Explicit values keep 0 to 3 stable for any int conversion, with Off last.
	/// </summary>
	public enum Mode {
		Heat = 0,
		Cool = 1,
		Auto = 2,
		Off = 3
	}

	public interface IUIDeviceHandler {
		void displaySetpointValue(string value);
		void displayCurrentTempValue(string value);
		void displayTempUnits(string value);
		void displayCurrentMode(Mode mode);
		/// <summary>
		/// Gets both the selected value and the full list of labels, so the platform side needs no
		/// label table of its own.
		/// </summary>
		void displayCurrentState(int state, string[] states);
		void displayFanSpeed(int speed, string[] speeds);
		void displayHoldState(bool state);
		void displayAvailableThermostats();
		void displaySwitches(UISwitchObject[] switchObjects);
		void displayOutlets(UIOutletObject[] deviceData);
		/// <summary>
		/// One call reports all three device categories, so the platform can show or hide each tab
		/// at once.
		/// </summary>
		void displayAvailableTabs(bool hasStats, bool hasLights, bool hasOutlets);
		void displayEsenseView();
	}

	public interface IUIThermostatBindHandler {
		void showErrorMessage(string message);
	}

	public interface IUIUsersHandler {
		void displayUsers(ZalvaDor.JSONObjects.UserForKey[] jsonData);
	}

	public interface IUIRoomHandler {
		void displayRoomData(List<SQLTables.KeyRoomPropertyData> roomData);
	}

	public interface IUIQRScanner {
		void scanOnce();
		void handleEmailAndName(Action<string, string> ifIsFromWelcomeActivity, Action<string, string> otherwise);
	}

	public interface IUINotificationsHandler {
		void setNotificationCheckbox(string title, string description, string key, bool enabled);
		void clearNotificationScreen();
	}

	public interface IUISettingsHandler {
		void setSettingsRow(string title, string description, string key, Object value);
		void hideSubmit();
		int getProfileSpinnerPosition();
		/// <summary>
		/// Gets the setting being edited plus its min and max bounds, its current value and its
		/// start value, so the platform can build the editor without reading the profile itself.
		/// </summary>
		void handleShadowProfileRowClick(SQLTables.ShadowProfiles profile, EcoManageLibs.Backend.SetbackValue setbackValue, int min, int max, int value, int start, string title);
		/// <summary>
		/// With no arguments this selects entry 0 and also sets the spinners.
		/// </summary>
		void setShadowProfileTable(int selection = 0, bool setSpinners = true);
		void setTypeDescription(string description);
	}

	public interface IUIQRCodeViewHandler {
		void setRoomSpinner(string[] rooms);
		void setImageBitmap(string sesAndRoomID);
		void onBackPressed();
	}

	public interface IUILocationHandler {
		void setDefaultGeolocationHome(string text, SQLTables.RoomLocationData location);
	}

	public interface IUIDevicesViewHandler {
		void resetTable();
		/// <summary>
		/// onDelete is optional. When it is null the caller offers only renaming.
		/// </summary>
		void displayNameDialog(string currentName, Action<string> onConfirm, Action onDelete = null);
		void getNameForGroup(Action<string> onOk);
		void showQRCodeScanner();
		void showTokenDialog();
	}
}
