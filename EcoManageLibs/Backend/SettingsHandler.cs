using ZalvaDor;
using ZalvaDor.MobileRoomViewModels;

namespace EcoManageLibs.Backend
{
	/// <summary>
	/// The user's own settings: nickname and e-mail (sent to the server with the key) and the temperature units.
	/// </summary>
	public class SettingsHandler : BaseConnectionHandler
	{
		/// <summary>
		/// Held until the reply, so the prefs change only after the server accepted the update.
		/// </summary>
		string email;
		string nickname;

		public void setSettingsScreen ()
		{
			Initializer.uisettingsHandler.setSettingsRow ("Nickname", "The name other users of your homes see", "nickname", Initializer.uipreferenceHandler.getString ("nickname") ?? "");
			Initializer.uisettingsHandler.setSettingsRow ("Email", "Where verification emails are sent", "email", Initializer.uipreferenceHandler.getString ("email") ?? "");
			Initializer.uisettingsHandler.setSettingsRow ("Temperature units", "Celsius or Fahrenheit", "temp_units", Initializer.uipreferenceHandler.getBool ("temp_units"));
		}

		public void updateUserInfo (string email, string nickname)
		{
			this.email = email;
			this.nickname = nickname;
			MobileRoomViewModel.updateUserInfo (RoomHandler.keyHash, 0, nickname, email, false, false, this);
		}

		// A new e-mail address has to be verified again: from the settings the user is sent to the verification screen.
		public override void continueConnectionHandling (Connection connection)
		{
			if (connection.DidFail) {
				Initializer.uidialogHandler.message ("Error", "Your information could not be updated. Please try again.");
				return;
			}
			// Must be compared before the next lines overwrite the pref.
			bool emailChanged = email != Initializer.uipreferenceHandler.getString ("email");
			Initializer.uipreferenceHandler.setString ("nickname", nickname);
			Initializer.uipreferenceHandler.setString ("email", email);
			if (emailChanged) {
				Initializer.uipreferenceHandler.setBool ("email_verified", false);
			}
			// While a verification is already pending, the submit button and the verification loop
			// are left as they are.
			if (!Initializer.uipreferenceHandler.getBool ("is_awaiting_email_verification")) {
				Initializer.uisettingsHandler.hideSubmit ();
				if (emailChanged) {
					Initializer.uiverificationLooper.beginVerificationLoop ();
				}
			}
		}
	}
}
