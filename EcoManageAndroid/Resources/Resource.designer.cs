namespace EcoManageAndroid {
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public class Resource {
		
		static Resource() {
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
		
		public Resource() {
		}
		
		public class Drawable {
			
			// aapt resource value: 0x7f020000
			public static int backblack = 2130837504;
			
			// aapt resource value: 0x7f020001
			public static int backgroundRoomTab = 2130837505;
			
			// aapt resource value: 0x7f020002
			public static int backgroundRoomTabActive = 2130837506;
			
			// aapt resource value: 0x7f020003
			public static int both_high = 2130837507;
			
			// aapt resource value: 0x7f020004
			public static int bottom_high = 2130837508;
			
			// aapt resource value: 0x7f020005
			public static int colorLamp = 2130837509;
			
			// aapt resource value: 0x7f020006
			public static int colorLampOn = 2130837510;
			
			// aapt resource value: 0x7f020007
			public static int Icon = 2130837511;
			
			// aapt resource value: 0x7f020008
			public static int Icon_Node_White = 2130837512;
			
			// aapt resource value: 0x7f020009
			public static int Icone_Node_Standard_White = 2130837513;
			
			// aapt resource value: 0x7f02000a
			public static int IXBETIA_Icon_Fan_High = 2130837514;
			
			// aapt resource value: 0x7f02000b
			public static int IXBETIA_Icon_Fan_Low = 2130837515;
			
			// aapt resource value: 0x7f02000c
			public static int IXBETIA_Icon_Fan_Medium = 2130837516;
			
			// aapt resource value: 0x7f02000d
			public static int IXBETIA_Icon_Fan_Off = 2130837517;
			
			// aapt resource value: 0x7f02000e
			public static int IXBETIA_Icon_Off = 2130837518;
			
			// aapt resource value: 0x7f02000f
			public static int IXBETIA_Icon_On = 2130837519;
			
			// aapt resource value: 0x7f020010
			public static int IXBETIA_Surface_Light_Off = 2130837520;
			
			// aapt resource value: 0x7f020011
			public static int IXBETIA_Surface_Light_On = 2130837521;
			
			// aapt resource value: 0x7f020012
			public static int LIGHT_OFF = 2130837522;
			
			// aapt resource value: 0x7f020013
			public static int LIGHT_ON = 2130837523;
			
			// aapt resource value: 0x7f020014
			public static int lightgrplist = 2130837524;
			
			// aapt resource value: 0x7f020015
			public static int lightlist = 2130837525;
			
			// aapt resource value: 0x7f020016
			public static int off = 2130837526;
			
			// aapt resource value: 0x7f020017
			public static int outgrplist = 2130837527;
			
			// aapt resource value: 0x7f020018
			public static int outletlist = 2130837528;
			
			// aapt resource value: 0x7f020019
			public static int outletOff = 2130837529;
			
			// aapt resource value: 0x7f02001a
			public static int outletOn = 2130837530;
			
			// aapt resource value: 0x7f02001b
			public static int stateAway = 2130837531;
			
			// aapt resource value: 0x7f02001c
			public static int stateHome = 2130837532;
			
			// aapt resource value: 0x7f02001d
			public static int stateSleep = 2130837533;
			
			// aapt resource value: 0x7f02001e
			public static int stateVacation = 2130837534;
			
			// aapt resource value: 0x7f02001f
			public static int thermlist = 2130837535;
			
			// aapt resource value: 0x7f020020
			public static int top_high = 2130837536;
			
			static Drawable() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Drawable() {
			}
		}
		
		public class Id {
			
			// aapt resource value: 0x7f0a0000
			public static int actionLayout = 2131361792;
			
			// aapt resource value: 0x7f0a0001
			public static int address_edit_pencil = 2131361793;
			
			// aapt resource value: 0x7f0a0002
			public static int address_label = 2131361794;
			
			// aapt resource value: 0x7f0a0003
			public static int address_layout = 2131361795;
			
			// aapt resource value: 0x7f0a0004
			public static int AllSetupNextButton = 2131361796;
			
			// aapt resource value: 0x7f0a0005
			public static int automateButton = 2131361797;
			
			// aapt resource value: 0x7f0a0006
			public static int bindButton = 2131361798;
			
			// aapt resource value: 0x7f0a0007
			public static int bindTextKey = 2131361799;
			
			// aapt resource value: 0x7f0a0008
			public static int bottomLine = 2131361800;
			
			// aapt resource value: 0x7f0a0009
			public static int button_light_menu = 2131361801;
			
			// aapt resource value: 0x7f0a000a
			public static int button_power_menu = 2131361802;
			
			// aapt resource value: 0x7f0a000b
			public static int button_set_cool = 2131361803;
			
			// aapt resource value: 0x7f0a000c
			public static int button_set_fan = 2131361804;
			
			// aapt resource value: 0x7f0a000d
			public static int button_set_heat = 2131361805;
			
			// aapt resource value: 0x7f0a000e
			public static int button_set_off = 2131361806;
			
			// aapt resource value: 0x7f0a000f
			public static int button_set_temp_down = 2131361807;
			
			// aapt resource value: 0x7f0a0010
			public static int button_set_temp_up = 2131361808;
			
			// aapt resource value: 0x7f0a0011
			public static int button_temp_menu = 2131361809;
			
			// aapt resource value: 0x7f0a0012
			public static int ButtonCelsius = 2131361810;
			
			// aapt resource value: 0x7f0a0013
			public static int ButtonDown = 2131361811;
			
			// aapt resource value: 0x7f0a0014
			public static int ButtonFarenheit = 2131361812;
			
			// aapt resource value: 0x7f0a0015
			public static int ButtonGoHome = 2131361813;
			
			// aapt resource value: 0x7f0a0016
			public static int ButtonNext = 2131361814;
			
			// aapt resource value: 0x7f0a0017
			public static int ButtonUp = 2131361815;
			
			// aapt resource value: 0x7f0a0018
			public static int celsiusButton = 2131361816;
			
			// aapt resource value: 0x7f0a0019
			public static int clearLocalDataText = 2131361817;
			
			// aapt resource value: 0x7f0a001a
			public static int comfortSlider = 2131361818;
			
			// aapt resource value: 0x7f0a001b
			public static int current_temp = 2131361819;
			
			// aapt resource value: 0x7f0a001c
			public static int customActionView = 2131361820;
			
			// aapt resource value: 0x7f0a001d
			public static int descriptionText = 2131361821;
			
			// aapt resource value: 0x7f0a001e
			public static int descriptionView = 2131361822;
			
			// aapt resource value: 0x7f0a001f
			public static int downButton = 2131361823;
			
			// aapt resource value: 0x7f0a0020
			public static int edit_button = 2131361824;
			
			// aapt resource value: 0x7f0a0021
			public static int EditTextEmail = 2131361825;
			
			// aapt resource value: 0x7f0a0022
			public static int EditTextField = 2131361826;
			
			// aapt resource value: 0x7f0a0023
			public static int EditTextKey = 2131361827;
			
			// aapt resource value: 0x7f0a0024
			public static int EditTextNickname = 2131361828;
			
			// aapt resource value: 0x7f0a0025
			public static int email = 2131361829;
			
			// aapt resource value: 0x7f0a0026
			public static int emailAddress = 2131361830;
			
			// aapt resource value: 0x7f0a0027
			public static int emailText = 2131361831;
			
			// aapt resource value: 0x7f0a0028
			public static int errorMessage = 2131361832;
			
			// aapt resource value: 0x7f0a0029
			public static int farenheitButton = 2131361833;
			
			// aapt resource value: 0x7f0a002a
			public static int fullName = 2131361834;
			
			// aapt resource value: 0x7f0a002b
			public static int GeoAllowButton = 2131361835;
			
			// aapt resource value: 0x7f0a002c
			public static int GeoDenyButton = 2131361836;
			
			// aapt resource value: 0x7f0a002d
			public static int geolocate_checkbox = 2131361837;
			
			// aapt resource value: 0x7f0a002e
			public static int GeoLocationButtons = 2131361838;
			
			// aapt resource value: 0x7f0a002f
			public static int home_result_text = 2131361839;
			
			// aapt resource value: 0x7f0a0030
			public static int home_settings_image = 2131361840;
			
			// aapt resource value: 0x7f0a0031
			public static int imageView = 2131361841;
			
			// aapt resource value: 0x7f0a0032
			public static int imageview_image = 2131361842;
			
			// aapt resource value: 0x7f0a0033
			public static int layout = 2131361843;
			
			// aapt resource value: 0x7f0a0034
			public static int layoutHome = 2131361844;
			
			// aapt resource value: 0x7f0a0035
			public static int lights_graph_layout = 2131361845;
			
			// aapt resource value: 0x7f0a0036
			public static int linear_graph_layout = 2131361846;
			
			// aapt resource value: 0x7f0a0037
			public static int linear_layout_cool = 2131361847;
			
			// aapt resource value: 0x7f0a0038
			public static int linear_layout_fan = 2131361848;
			
			// aapt resource value: 0x7f0a0039
			public static int linear_layout_heat = 2131361849;
			
			// aapt resource value: 0x7f0a003a
			public static int linear_layout_off = 2131361850;
			
			// aapt resource value: 0x7f0a003b
			public static int linearLayoutLights = 2131361851;
			
			// aapt resource value: 0x7f0a003c
			public static int linearLayoutPower = 2131361852;
			
			// aapt resource value: 0x7f0a003d
			public static int linearLayoutScenes = 2131361853;
			
			// aapt resource value: 0x7f0a003e
			public static int ListView1 = 2131361854;
			
			// aapt resource value: 0x7f0a003f
			public static int main_fragment_section = 2131361855;
			
			// aapt resource value: 0x7f0a0040
			public static int map_layout_group = 2131361856;
			
			// aapt resource value: 0x7f0a0041
			public static int mode_radio_button_group = 2131361857;
			
			// aapt resource value: 0x7f0a0042
			public static int nameTextView = 2131361858;
			
			// aapt resource value: 0x7f0a0043
			public static int navEditButton = 2131361859;
			
			// aapt resource value: 0x7f0a0044
			public static int nextButton = 2131361860;
			
			// aapt resource value: 0x7f0a0045
			public static int nickname = 2131361861;
			
			// aapt resource value: 0x7f0a0046
			public static int NotificationButtons = 2131361862;
			
			// aapt resource value: 0x7f0a0047
			public static int notifications_parent_table = 2131361863;
			
			// aapt resource value: 0x7f0a0048
			public static int NotifyAllowButton = 2131361864;
			
			// aapt resource value: 0x7f0a0049
			public static int NotifyDenyButton = 2131361865;
			
			// aapt resource value: 0x7f0a004a
			public static int power_graph_layout = 2131361866;
			
			// aapt resource value: 0x7f0a004b
			public static int Profile1 = 2131361867;
			
			// aapt resource value: 0x7f0a004c
			public static int Profile1Text = 2131361868;
			
			// aapt resource value: 0x7f0a004d
			public static int Profile2 = 2131361869;
			
			// aapt resource value: 0x7f0a004e
			public static int Profile2Text = 2131361870;
			
			// aapt resource value: 0x7f0a004f
			public static int Profile3 = 2131361871;
			
			// aapt resource value: 0x7f0a0050
			public static int Profile3Text = 2131361872;
			
			// aapt resource value: 0x7f0a0051
			public static int Profile4 = 2131361873;
			
			// aapt resource value: 0x7f0a0052
			public static int Profile4Text = 2131361874;
			
			// aapt resource value: 0x7f0a0053
			public static int progress_bar_background = 2131361875;
			
			// aapt resource value: 0x7f0a0054
			public static int progress_bar_progress = 2131361876;
			
			// aapt resource value: 0x7f0a0055
			public static int ProgressBar = 2131361877;
			
			// aapt resource value: 0x7f0a0056
			public static int progressBar = 2131361878;
			
			// aapt resource value: 0x7f0a0057
			public static int ProgressBarBackground = 2131361879;
			
			// aapt resource value: 0x7f0a0058
			public static int progressBarBackground = 2131361880;
			
			// aapt resource value: 0x7f0a0059
			public static int propertyName = 2131361881;
			
			// aapt resource value: 0x7f0a005a
			public static int propTitle = 2131361882;
			
			// aapt resource value: 0x7f0a005b
			public static int qr_spinner = 2131361883;
			
			// aapt resource value: 0x7f0a005c
			public static int qrButton = 2131361884;
			
			// aapt resource value: 0x7f0a005d
			public static int radioGroup = 2131361885;
			
			// aapt resource value: 0x7f0a005e
			public static int radioGroupFanState = 2131361886;
			
			// aapt resource value: 0x7f0a005f
			public static int radius_bar = 2131361887;
			
			// aapt resource value: 0x7f0a0060
			public static int radius_edit_pencil = 2131361888;
			
			// aapt resource value: 0x7f0a0061
			public static int radius_label = 2131361889;
			
			// aapt resource value: 0x7f0a0062
			public static int radius_layout = 2131361890;
			
			// aapt resource value: 0x7f0a0063
			public static int radius_seek = 2131361891;
			
			// aapt resource value: 0x7f0a0064
			public static int resend_button = 2131361892;
			
			// aapt resource value: 0x7f0a0065
			public static int room_layout = 2131361893;
			
			// aapt resource value: 0x7f0a0066
			public static int room_selector = 2131361894;
			
			// aapt resource value: 0x7f0a0067
			public static int room_spinner = 2131361895;
			
			// aapt resource value: 0x7f0a0068
			public static int roomView = 2131361896;
			
			// aapt resource value: 0x7f0a0069
			public static int scene_selector = 2131361897;
			
			// aapt resource value: 0x7f0a006a
			public static int scene_selector_image = 2131361898;
			
			// aapt resource value: 0x7f0a006b
			public static int scene_selector_text = 2131361899;
			
			// aapt resource value: 0x7f0a006c
			public static int scene_selector_text_alt = 2131361900;
			
			// aapt resource value: 0x7f0a006d
			public static int script_buttons_container = 2131361901;
			
			// aapt resource value: 0x7f0a006e
			public static int scroll_view_room_lights = 2131361902;
			
			// aapt resource value: 0x7f0a006f
			public static int scroll_view_room_power = 2131361903;
			
			// aapt resource value: 0x7f0a0070
			public static int scrollView = 2131361904;
			
			// aapt resource value: 0x7f0a0071
			public static int scrollViewScenes = 2131361905;
			
			// aapt resource value: 0x7f0a0072
			public static int search_address = 2131361906;
			
			// aapt resource value: 0x7f0a0073
			public static int search_address_cancel = 2131361907;
			
			// aapt resource value: 0x7f0a0074
			public static int search_address_save = 2131361908;
			
			// aapt resource value: 0x7f0a0075
			public static int search_cancel = 2131361909;
			
			// aapt resource value: 0x7f0a0076
			public static int search_clear = 2131361910;
			
			// aapt resource value: 0x7f0a0077
			public static int search_save_address = 2131361911;
			
			// aapt resource value: 0x7f0a0078
			public static int section_one = 2131361912;
			
			// aapt resource value: 0x7f0a0079
			public static int section_three = 2131361913;
			
			// aapt resource value: 0x7f0a007a
			public static int section_two = 2131361914;
			
			// aapt resource value: 0x7f0a007b
			public static int section_two_confirm = 2131361915;
			
			// aapt resource value: 0x7f0a007c
			public static int seek = 2131361916;
			
			// aapt resource value: 0x7f0a007d
			public static int seek_bar_seek = 2131361917;
			
			// aapt resource value: 0x7f0a007e
			public static int seek_bar_value_text = 2131361918;
			
			// aapt resource value: 0x7f0a007f
			public static int seekBar = 2131361919;
			
			// aapt resource value: 0x7f0a0080
			public static int seekText = 2131361920;
			
			// aapt resource value: 0x7f0a0081
			public static int select_thermostat = 2131361921;
			
			// aapt resource value: 0x7f0a0082
			public static int setpoint_temp = 2131361922;
			
			// aapt resource value: 0x7f0a0083
			public static int settingCheckBox = 2131361923;
			
			// aapt resource value: 0x7f0a0084
			public static int settings_bottom_line = 2131361924;
			
			// aapt resource value: 0x7f0a0085
			public static int settings_default_mode_layout = 2131361925;
			
			// aapt resource value: 0x7f0a0086
			public static int settings_delete_button = 2131361926;
			
			// aapt resource value: 0x7f0a0087
			public static int settings_device_name_edit = 2131361927;
			
			// aapt resource value: 0x7f0a0088
			public static int settings_device_name_label = 2131361928;
			
			// aapt resource value: 0x7f0a0089
			public static int settings_email_edit = 2131361929;
			
			// aapt resource value: 0x7f0a008a
			public static int settings_email_label = 2131361930;
			
			// aapt resource value: 0x7f0a008b
			public static int settings_submit_button = 2131361931;
			
			// aapt resource value: 0x7f0a008c
			public static int settings_submit_layout = 2131361932;
			
			// aapt resource value: 0x7f0a008d
			public static int settings_temp_label = 2131361933;
			
			// aapt resource value: 0x7f0a008e
			public static int settings_temp_layout = 2131361934;
			
			// aapt resource value: 0x7f0a008f
			public static int settings_temperature_value = 2131361935;
			
			// aapt resource value: 0x7f0a0090
			public static int setup_no = 2131361936;
			
			// aapt resource value: 0x7f0a0091
			public static int setup_pet_empty_progress_bar = 2131361937;
			
			// aapt resource value: 0x7f0a0092
			public static int setup_pet_filled_progress_bar = 2131361938;
			
			// aapt resource value: 0x7f0a0093
			public static int setup_pet_negative_button = 2131361939;
			
			// aapt resource value: 0x7f0a0094
			public static int setup_pet_positive_button = 2131361940;
			
			// aapt resource value: 0x7f0a0095
			public static int setup_yes = 2131361941;
			
			// aapt resource value: 0x7f0a0096
			public static int smallerTextView = 2131361942;
			
			// aapt resource value: 0x7f0a0097
			public static int stringPref = 2131361943;
			
			// aapt resource value: 0x7f0a0098
			public static int support_contact_button = 2131361944;
			
			// aapt resource value: 0x7f0a0099
			public static int temp_control_container = 2131361945;
			
			// aapt resource value: 0x7f0a009a
			public static int temp_type = 2131361946;
			
			// aapt resource value: 0x7f0a009b
			public static int TextCaption = 2131361947;
			
			// aapt resource value: 0x7f0a009c
			public static int textMessage = 2131361948;
			
			// aapt resource value: 0x7f0a009d
			public static int TextRoomSelector = 2131361949;
			
			// aapt resource value: 0x7f0a009e
			public static int textSeekText = 2131361950;
			
			// aapt resource value: 0x7f0a009f
			public static int TextSetPoint = 2131361951;
			
			// aapt resource value: 0x7f0a00a0
			public static int textSetPoint = 2131361952;
			
			// aapt resource value: 0x7f0a00a1
			public static int TextThermostats = 2131361953;
			
			// aapt resource value: 0x7f0a00a2
			public static int TextTitle = 2131361954;
			
			// aapt resource value: 0x7f0a00a3
			public static int textView = 2131361955;
			
			// aapt resource value: 0x7f0a00a4
			public static int thermostatButton = 2131361956;
			
			// aapt resource value: 0x7f0a00a5
			public static int title = 2131361957;
			
			// aapt resource value: 0x7f0a00a6
			public static int titleTextView = 2131361958;
			
			// aapt resource value: 0x7f0a00a7
			public static int titleView = 2131361959;
			
			// aapt resource value: 0x7f0a00a8
			public static int toolbar = 2131361960;
			
			// aapt resource value: 0x7f0a00a9
			public static int topButton = 2131361961;
			
			// aapt resource value: 0x7f0a00aa
			public static int topSpinner = 2131361962;
			
			// aapt resource value: 0x7f0a00ab
			public static int traditionalinfono = 2131361963;
			
			// aapt resource value: 0x7f0a00ac
			public static int traditionalinfoyes = 2131361964;
			
			// aapt resource value: 0x7f0a00ad
			public static int upButton = 2131361965;
			
			// aapt resource value: 0x7f0a00ae
			public static int update_radius_cancel = 2131361966;
			
			// aapt resource value: 0x7f0a00af
			public static int update_radius_label = 2131361967;
			
			// aapt resource value: 0x7f0a00b0
			public static int update_radius_save = 2131361968;
			
			// aapt resource value: 0x7f0a00b1
			public static int users_list_view = 2131361969;
			
			// aapt resource value: 0x7f0a00b2
			public static int verification_email = 2131361970;
			
			// aapt resource value: 0x7f0a00b3
			public static int navigationButton = 2131361971;
			
			static Id() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Id() {
			}
		}
		
		public class Layout {
			
			// aapt resource value: 0x7f030000
			public static int actionPrefView = 2130903040;
			
			// aapt resource value: 0x7f030001
			public static int activity_locations = 2130903041;
			
			// aapt resource value: 0x7f030002
			public static int activity_scanner_permission = 2130903042;
			
			// aapt resource value: 0x7f030003
			public static int activity_welcome = 2130903043;
			
			// aapt resource value: 0x7f030004
			public static int AllSetupComfortScreen = 2130903044;
			
			// aapt resource value: 0x7f030005
			public static int AllSetupControlScreen = 2130903045;
			
			// aapt resource value: 0x7f030006
			public static int AllSetupEcosenseScreen = 2130903046;
			
			// aapt resource value: 0x7f030007
			public static int AllSetupElocateScreen = 2130903047;
			
			// aapt resource value: 0x7f030008
			public static int blankPrefView = 2130903048;
			
			// aapt resource value: 0x7f030009
			public static int BlankScreen = 2130903049;
			
			// aapt resource value: 0x7f03000a
			public static int CheckBoxPrefView = 2130903050;
			
			// aapt resource value: 0x7f03000b
			public static int ComfortSetupLayout = 2130903051;
			
			// aapt resource value: 0x7f03000c
			public static int Connected = 2130903052;
			
			// aapt resource value: 0x7f03000d
			public static int ConnectedLayout = 2130903053;
			
			// aapt resource value: 0x7f03000e
			public static int DefaultModeLayout = 2130903054;
			
			// aapt resource value: 0x7f03000f
			public static int DesiredTempAwayLayout = 2130903055;
			
			// aapt resource value: 0x7f030010
			public static int deviceDeviceListLayout = 2130903056;
			
			// aapt resource value: 0x7f030011
			public static int DeviceGroupScreen = 2130903057;
			
			// aapt resource value: 0x7f030012
			public static int deviceHeaderLayout = 2130903058;
			
			// aapt resource value: 0x7f030013
			public static int deviceSubtitle = 2130903059;
			
			// aapt resource value: 0x7f030014
			public static int dialog_set_home = 2130903060;
			
			// aapt resource value: 0x7f030015
			public static int DialogSeekBar = 2130903061;
			
			// aapt resource value: 0x7f030016
			public static int EditTextDialog = 2130903062;
			
			// aapt resource value: 0x7f030017
			public static int ESenseHomeScreen = 2130903063;
			
			// aapt resource value: 0x7f030018
			public static int FanStateLayout = 2130903064;
			
			// aapt resource value: 0x7f030019
			public static int fragment_room = 2130903065;
			
			// aapt resource value: 0x7f03001a
			public static int geosetup_fragment = 2130903066;
			
			// aapt resource value: 0x7f03001b
			public static int HomeKeyDialog1 = 2130903067;
			
			// aapt resource value: 0x7f03001c
			public static int HomeKeyDialog2 = 2130903068;
			
			// aapt resource value: 0x7f03001d
			public static int impactgrid_fragment = 2130903069;
			
			// aapt resource value: 0x7f03001e
			public static int InitialSetup = 2130903070;
			
			// aapt resource value: 0x7f03001f
			public static int ModeRadioButtons = 2130903071;
			
			// aapt resource value: 0x7f030020
			public static int NotificationLayout = 2130903072;
			
			// aapt resource value: 0x7f030021
			public static int OnboardingTempScreen = 2130903073;
			
			// aapt resource value: 0x7f030022
			public static int PetLayout = 2130903074;
			
			// aapt resource value: 0x7f030023
			public static int qr_list = 2130903075;
			
			// aapt resource value: 0x7f030024
			public static int roomSelectionLayout = 2130903076;
			
			// aapt resource value: 0x7f030025
			public static int scenesFragment = 2130903077;
			
			// aapt resource value: 0x7f030026
			public static int Schedule = 2130903078;
			
			// aapt resource value: 0x7f030027
			public static int SeekBarLayout = 2130903079;
			
			// aapt resource value: 0x7f030028
			public static int Settings = 2130903080;
			
			// aapt resource value: 0x7f030029
			public static int shadowCoolView = 2130903081;
			
			// aapt resource value: 0x7f03002a
			public static int shadowHeatView = 2130903082;
			
			// aapt resource value: 0x7f03002b
			public static int stringPrefView = 2130903083;
			
			// aapt resource value: 0x7f03002c
			public static int Support = 2130903084;
			
			// aapt resource value: 0x7f03002d
			public static int switchPrefView = 2130903085;
			
			// aapt resource value: 0x7f03002e
			public static int titlePrefView = 2130903086;
			
			// aapt resource value: 0x7f03002f
			public static int TopSpinner = 2130903087;
			
			// aapt resource value: 0x7f030030
			public static int UserManagementItemDialog = 2130903088;
			
			// aapt resource value: 0x7f030031
			public static int UserManagementOther = 2130903089;
			
			// aapt resource value: 0x7f030032
			public static int UserManagementSelf = 2130903090;
			
			// aapt resource value: 0x7f030033
			public static int UserManagementSelfWhite = 2130903091;
			
			// aapt resource value: 0x7f030034
			public static int Users = 2130903092;
			
			// aapt resource value: 0x7f030035
			public static int Vacation = 2130903093;
			
			// aapt resource value: 0x7f030036
			public static int Verify = 2130903094;
			
			// aapt resource value: 0x7f030037
			public static int WaterRadioButtons = 2130903095;
			
			// aapt resource value: 0x7f030038
			public static int activity_main = 2130903096;
			
			static Layout() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout() {
			}
		}
	}
}
