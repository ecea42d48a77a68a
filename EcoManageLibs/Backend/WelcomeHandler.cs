/*
 * Pairs this device with a thermostat from a scanned code or typed token, then handles the pairing
 * reply. didScanBarcode takes either a 16-character hex token or a three-part key:SESInfoID:RoomID
 * code. If the user is neither authorized nor e-mail verified, it first asks for an e-mail and
 * name. It then calls a MobileRoomViewModel create method, passing itself along. bindThermostat is
 * the manual-entry path. On success, continueConnectionHandling marks the device authed, stores
 * the key hash and refreshes rooms.
 */
using System;
using System.Text.RegularExpressions;
using CrossSQL;
using CrossSQL.SQLTables;
using ZalvaDor;
using ZalvaDor.JSONObjects;
using ZalvaDor.MobileRoomViewModels;

namespace EcoManageLibs.Backend 
{
	public class WelcomeHandler : BaseConnectionHandler
	{	
		public const string WELCOME_MESSAGE = "It looks like this is your first time using EcoSmart on this device. To get started you'll have to pair this device with a thermostat. Please select your preferred method of authentication.";
		
		public const string CODE_BUTTON = "Thermostat Code";

		public const string CODE_SCANNER = "Scan Code";

		public const string CLEAR_DATA = "Clear Local Data";

		/// <summary>
		/// Set only by bindThermostat and cleared on every scan, so a failed reply is shown on the
		/// bind screen only after manual entry.
		/// </summary>
		bool isBinding;


		public void didScanBarcode(String barcode, bool isFromWelcomeActivity) { 
			
			// Read once before branching; together with email_verified it decides whether the
			// request must carry an e-mail and name.
			bool authorized = Initializer.uipreferenceHandler.getBool ("is_authed");
			isBinding = false;

			// Every create call below sends RoomHandler.keyHash, so it is created first if
			// missing.
			if (RoomHandler.keyHash == null || RoomHandler.keyHash == "") {
				Initializer.roomHandler.createHash ();
			}

			// RemoveEmptyEntries drops empty pieces, so "a::1:2" still gives three parts; exactly
			// three parts takes the key path, and any other count is tried as a token.
			String[] parts = barcode.Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries);

			// Saves the entered e-mail and name before the request that uses them is sent.
			Action<string, string> keepUser = (email, name) => {
				Initializer.uipreferenceHandler.setString ("nickname", name);
				Initializer.uipreferenceHandler.setString ("email", email);
			};

			// Once the user dismisses the error, the scanner is opened for one more scan.
			Action showError = () => {
				Initializer.uidialogHandler.message ("Error", "Invalid QR code.", false, () => {
					Initializer.uiqrScanner.scanOnce ();
				});
			};

			if (parts.Length != 3) {

				// Lowercasing happens before the check, so "0123456789ABCDEF" passes as sixteen
				// hex digits, while a 15-character or non-hex string ends in showError.
				barcode = barcode.ToLower();

				if (barcode.Length == 16 && Regex.IsMatch (barcode, @"\A\b[0-9a-fA-F]+\b\Z")) {

					if (authorized == false) {

						if (Initializer.uipreferenceHandler.getBool ("email_verified") == true) {
							
							if (isFromWelcomeActivity) {

								MobileRoomViewModel.createKeyWithToken (barcode, RoomHandler.keyHash, this);
                                
							} else {

								MobileRoomViewModel.createKeyWithToken (barcode, RoomHandler.keyHash, this);
							}

						} else {
							
							Initializer.uiqrScanner.handleEmailAndName ((email, name) => {
								keepUser (email, name);
								MobileRoomViewModel.createKeyWithToken (barcode, RoomHandler.keyHash, email, name, Initializer.uidialogHandler.getDeviceType (), this);
							}, (email, name) => {
								keepUser (email, name);
								MobileRoomViewModel.createKeyWithToken (barcode, RoomHandler.keyHash, email, name, Initializer.uidialogHandler.getDeviceType (), this);
							});

						}

					} else {
						
						if (isFromWelcomeActivity) {
							
							MobileRoomViewModel.createKeyWithToken (barcode, RoomHandler.keyHash, this);

						} else {
							
							MobileRoomViewModel.createKeyWithToken (barcode, RoomHandler.keyHash, this);
						
						}

					}
				} else {

					showError ();
				}

			} else {

				try {

					String key = parts [0];
					// Convert.ToInt32 throws on a non-numeric or out-of-range part, for example
					// "k:12:x", and the catch below turns that into the invalid-code error.
					int sesInfoID = Convert.ToInt32 (parts [1]);
					int roomID = Convert.ToInt32 (parts [2]);

					// An existing row for this SESInfoID and RoomID means the room is already
					// paired, so no request is sent and the scanner reopens.
					KeyRoomDeviceData[] keyroomData = SQLActions.query<KeyRoomDeviceData> ("SELECT * FROM KeyRoomDeviceData WHERE SESInfoID = ? AND RoomID = ?", sesInfoID, roomID).ToArray ();

					if (keyroomData.Length != 0) {
						
						Initializer.uidialogHandler.message ("Error", "It seems you already are authenticated to this room.", false, () => {
							Initializer.uiqrScanner.scanOnce ();
						});

					} else {

						if (authorized == false) {
							
							if (Initializer.uipreferenceHandler.getBool ("email_verified") == true) {

								if (isFromWelcomeActivity) {
									
									MobileRoomViewModel.createKeyWithKey (key, RoomHandler.keyHash, sesInfoID, roomID, this);

								} else {
									
									MobileRoomViewModel.createKeyWithKey (key, RoomHandler.keyHash, sesInfoID, roomID, this);
								}

							} else {
								
								Initializer.uiqrScanner.handleEmailAndName ((email, name) => {

									keepUser (email, name);
									MobileRoomViewModel.createKeyWithKey (key, RoomHandler.keyHash, email, name, sesInfoID, roomID, Initializer.uidialogHandler.getDeviceType(), this);

								}, (email, name) => {

									keepUser (email, name);
									MobileRoomViewModel.createKeyWithKey (key, RoomHandler.keyHash, email, name, sesInfoID, roomID, Initializer.uidialogHandler.getDeviceType(), this);

								});

							}

						} else {

							if (isFromWelcomeActivity) {

								MobileRoomViewModel.createKeyWithKey (key, RoomHandler.keyHash, sesInfoID, roomID, this);
							
							} else {

								MobileRoomViewModel.createKeyWithKey (key, RoomHandler.keyHash, sesInfoID, roomID, this);
							}

						}

					}

				} catch (Exception) {
					
					// Any exception in the key path, including one from the query, ends in the
					// same invalid-code error.
					showError ();
				}

			}

		}

		public void bindThermostat(String token, String email, String name) {
			
			// A request is made only when all three fields are non-empty; otherwise the bind
			// screen shows the error and nothing is stored.
			if (token != "" && email != "" && name != "") {
				
				Initializer.uipreferenceHandler.setString ("nickname", name);
				Initializer.uipreferenceHandler.setString ("email", email);
				// Marks this attempt as manual entry so that continueConnectionHandling reports
				// failure on the bind screen instead of a dialog.
				isBinding = true;

				if (RoomHandler.keyHash == null || RoomHandler.keyHash == "") {
					Initializer.roomHandler.createHash ();
				}
				
				MobileRoomViewModel.createKeyWithToken (token, RoomHandler.keyHash, email, name, Initializer.uidialogHandler.getDeviceType (), this);

			} else {
				
				Initializer.uithermostatBindHandler.showErrorMessage ("Please fill out all required fields.");
			}

		}

		// The reply to a pairing: the key now opens the rooms, which are fetched and kept; an e-mail that is not
		// verified yet is verified first.
		public override void continueConnectionHandling(Connection connection)
		{ 
			// A failed connection or a reply whose success flag is false returns here, leaving
			// is_authed and the stored hash unchanged.
			if (connection.DidFail || !((CreateWithToken)connection.JSON).success) {
				string message = "This code could not be used to pair with a thermostat. Please check it and try again.";
				if (isBinding) {
					Initializer.uithermostatBindHandler.showErrorMessage (message);
				} else {
					Initializer.uidialogHandler.message ("Error", message);
				}
				return;
			}

			Initializer.uipreferenceHandler.setBool ("is_authed", true);
			// Deleting the table first leaves the current hash as the only KeyHashStore row.
			SQLActions2.deleteTable<KeyHashStore> ();
			SQLActions2.insert (new KeyHashStore { KeyHash = RoomHandler.keyHash });
			Initializer.roomHandler.refreshRoomData ();

			// A verified e-mail means pairing is complete; otherwise verification must still run
			// before the welcome views close.
			if (Initializer.uipreferenceHandler.getBool ("email_verified")) {
				Initializer.uiverificationLooper.dismissWelcomeViews ();
			} else {
				Initializer.uiverificationLooper.beginVerificationLoop ();
			}
		}
	}
}
