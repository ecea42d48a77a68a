/*
 * Fills the notification settings screen: it first clears it, then adds one checkbox for each
 * notification type, in the order of the calls below. Each checkbox starts from the bool
 * preference stored under its key.
 */
using EcoManageLibs.UIInterfaces;

namespace EcoManageLibs.Backend
{
	/// <summary>
	/// The notification types the user can switch on or off; each is a bool pref of PreferenceConstants.
	/// </summary>
	public class NotificationHandler
	{
		public void setNotificationScreen ()
		{
			// Clearing first means the rows on screen come only from this call, even when the
			// screen is set again.
			Initializer.uinotificationHandler.clearNotificationScreen ();
			// Each row is added in call order, so the order of these calls is the order on screen.
			setCheckbox ("Set point", "When the set point of a thermostat changes", PreferenceConstants.NOTIFICATION_SET_POINT);
			setCheckbox ("Mode", "When a thermostat switches between heat, cool, auto and off", PreferenceConstants.NOTIFICATION_MODE);
			setCheckbox ("Fan speed", "When the fan speed of a thermostat changes", PreferenceConstants.NOTIFICATION_FAN_SPEED);
			setCheckbox ("Lights and outlets", "When a light or an outlet is switched on or off", PreferenceConstants.NOTIFICATION_OUTLETS_SWITCHES);
			setCheckbox ("Hold", "When the hold of a thermostat is switched on or off", PreferenceConstants.NOTIFICATION_HOLD_STATE);
			setCheckbox ("Status", "When a home changes between home, away, sleep and vacation", PreferenceConstants.NOTIFICATION_STATUS);
			setCheckbox ("Savings options", "When the savings options of a home change", PreferenceConstants.NOTIFICATION_SAVINGS_OPTIONS);
			setCheckbox ("Geolocation", "When you arrive at or leave a home", PreferenceConstants.NOTIFICATION_GEOLOCATION);
		}

		void setCheckbox (string title, string description, string key)
		{
			// The key is passed on together with its current stored value, which sets whether the
			// checkbox starts checked.
			Initializer.uinotificationHandler.setNotificationCheckbox (title, description, key, Initializer.uipreferenceHandler.getBool (key));
		}
	}
}
