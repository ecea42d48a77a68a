/*
 * String constants, referenced by name so every caller uses exactly the same key text.
 */
namespace EcoManageLibs.UIInterfaces
{
    /// <summary>
    /// Each value is a literal key, not derived from the constant's name: GEOLOCATION maps to
    /// "geolocation_checkbox" while NOTIFICATION_GEOLOCATION maps to "notification_geolocation",
    /// and DID_COMPLETE_SETUP maps to "did_compelte_setup", spelled as written. Where these strings
    /// serve as keys for stored values, editing one changes which entry is read, so anything saved
    /// under the old string is no longer found. Because these are const, their values are copied
    /// into calling code at compile time, so a change only takes effect once those callers are
    /// rebuilt.
    /// </summary>
    public class PreferenceConstants
    {
        /// <summary>
        /// Unlike the snake_case keys that follow, GENERIC is a dotted identifier.
        /// </summary>
        public const string GENERIC           = "com.zendavio.EcoControl.service";
        //PreferenceConstants.KEY_HASH
        public const string KEY_HASH          = "key_hash";
        //PreferenceConstants.IS_AUTHED
        public const string IS_AUTHED         = "is_authed";
        //PreferenceConstants.TEMP_UNITS
        public const string TEMP_UNITS        = "temp_units";
        //PreferenceConstants.NICKNAME
        public const string NICKNAME          = "nickname";
        //PreferenceConstants.EMAIL
        public const string EMAIL             = "email";
        //PreferenceConstants.IS_UPDATING_EMAIL
        public const string IS_UPDATING_EMAIL = "is_updating_email";
        //PreferenceConstants.IS_AWAITING_EMAIL_VERIFICATION
        public const string IS_AWAITING_EMAIL_VERIFICATION = "is_awaiting_email_verification";
        //PreferenceConstants.EMAIL_VERIFIED
        public const string EMAIL_VERIFIED = "email_verified";
        //PreferenceConstants.GEOLOCATION
        public const string GEOLOCATION = "geolocation_checkbox";
        //PreferenceConstants.GEOLOCATION_NOTIFICATIONS
        public const string GEOLOCATION_NOTIFICATIONS = "geolocation_notifications";
        //PreferenceConstants.LAST_GEO_STATUS
        public const string LAST_GEO_STATUS = "last_geo_status";
        //PreferenceConstants.NOTIFICATION_SET_POINT
        public const string NOTIFICATION_SET_POINT = "notification_set_point";
        //PreferenceConstants.NOTIFICATION_MODE
        public const string NOTIFICATION_MODE = "notification_mode";
        //PreferenceConstants.NOTIFICATION_FAN_SPEED
        public const string NOTIFICATION_FAN_SPEED = "notification_fan_speed";
        //PreferenceConstants.NOTIFICATION_OUTLETS_SWITCHES
        public const string NOTIFICATION_OUTLETS_SWITCHES = "notification_outlets_switches";
        //PreferenceConstants.NOTIFICATION_HOLD_STATE
        public const string NOTIFICATION_HOLD_STATE = "notification_hold_state";
        //PreferenceConstants.NOTIFICATION_STATUS
        public const string NOTIFICATION_STATUS = "notification_status";
        //PreferenceConstants.NOTIFICATION_SAVINGS_OPTIONS
        public const string NOTIFICATION_SAVINGS_OPTIONS = "notification_savings_options";
        //PreferenceConstants.NOTIFICATION_GEOLOCATION
        public const string NOTIFICATION_GEOLOCATION = "notification_geolocation"; 
        //PreferenceConstants.LAST_SES_INFO_ID
        public const string LAST_SES_INFO_ID = "last_ses_info_id";
        //PreferenceConstants.LAST_ROOM_ID
        public const string LAST_ROOM_ID = "last_room_id";
        //PreferenceConstants.LAST_DEVICE_ID
        public const string LAST_DEVICE_ID = "last_device_id";
        //PreferenceConstants.HAS_LARGE_PETS
        public const string HAS_LARGE_PETS = "has_large_pets";
        //PreferenceConstants.COMFORT_LEVEL
        public const string COMFORT_LEVEL = "comfort_level";
        //PreferenceConstants.WILL_CONTROL_SMART_WATER
        public const string WILL_CONTROL_SMART_WATER = "will_control_smart_water";
        //PreferenceConstants.DID_COMPLETE_SETUP
        public const string DID_COMPLETE_SETUP = "did_compelte_setup";
    }
}
