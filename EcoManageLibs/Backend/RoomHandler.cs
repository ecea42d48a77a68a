/*
 * Keeps this device's key hash and its list of rooms. refreshRoomData asks the server for the
 * rooms of the key, and the reply comes back through continueConnectionHandling. keepRooms then
 * makes the KeyRoomPropertyData table match that reply. getRoomData shows the table's rows and
 * fetches the devices of the current room. keyHash and the current room are static, so they are
 * shared with every other user of this class, such as SettingsHandler. keyHash comes from the
 * preferences when a RoomHandler is built, or from createHash.
 */
using System;
using System.Linq;
using CrossSQL;
using CrossSQL.SQLTables;
using ZalvaDor;
using ZalvaDor.JSONObjects;
using ZalvaDor.MobileRoomViewModels;

namespace EcoManageLibs.Backend
{
	/// <summary>
	/// The key of this device and the rooms it may use: the rooms are fetched with the key, kept in
	/// KeyRoomPropertyData and shown through the IUIRoomHandler; the current room is remembered in the prefs.
	/// </summary>
	public class RoomHandler : BaseConnectionHandler
	{
		/// <summary>
		/// Read by SettingsHandler, which sends it with user info updates.
		/// </summary>
		public static string keyHash;

		static KeyRoomPropertyData currentRoom;

		public static KeyRoomPropertyData CurrentRoom {
			get { return currentRoom; }
			// Storing the room's SESInfoID and RoomID pair lets getRoomData pick the same room
			// again later. A null value is not stored, so the last stored pair stays in the
			// preferences.
			set {
				currentRoom = value;
				if (value != null) {
					Initializer.uipreferenceHandler.setInt ("last_ses_info_id", value.SESInfoID);
					Initializer.uipreferenceHandler.setInt ("last_room_id", value.RoomID);
				}
			}
		}

		public RoomHandler ()
		{
			// Overwrites the shared keyHash each time a RoomHandler is constructed.
			keyHash = Initializer.uipreferenceHandler.getString ("key_hash");
		}

		public KeyRoomPropertyData[] AllRooms {
			// Every get runs a new query, so each index into it refers to the table as it is at
			// that moment.
			get { return SQLActions.query<KeyRoomPropertyData> ("SELECT * FROM KeyRoomPropertyData").ToArray (); }
		}

		public void createHash ()
		{
			// The key is the platform hash of a new GUID's text, so each call makes a fresh key.
			byte[] hash = Initializer.iplatformMethods.computeHash (Guid.NewGuid ().ToString ());
			// BitConverter gives bytes such as AB 01 as "AB-01"; removing the dashes and lowering
			// the case gives "ab01".
			keyHash = BitConverter.ToString (hash).Replace ("-", "").ToLower ();
			Initializer.uipreferenceHandler.setString ("key_hash", keyHash);
		}

		// Shows the rooms kept on this device and the devices of the current one; no request.
		public void getRoomData ()
		{
			KeyRoomPropertyData[] rooms = AllRooms;
			int sesInfoID = Initializer.uipreferenceHandler.getInt ("last_ses_info_id");
			int roomID = Initializer.uipreferenceHandler.getInt ("last_room_id");
			// Restores the last used room by its SESInfoID and RoomID pair. If that room is gone,
			// the first row is used instead; if the table is empty, CurrentRoom is null and no
			// devices are fetched.
			CurrentRoom = rooms.FirstOrDefault (r => r.SESInfoID == sesInfoID && r.RoomID == roomID) ?? rooms.FirstOrDefault ();
			Initializer.uiroomHandler.displayRoomData (rooms.ToList ());
			if (CurrentRoom != null) {
				Initializer.deviceHandler.getDevicesInRoom (CurrentRoom);
			}
		}

		public void refreshRoomData ()
		{
			// The reply arrives in continueConnectionHandling, where the request URL identifies
			// it.
			MobileRoomViewModel.getRoomsForKey (keyHash, this);
		}

		public void onRoomChanged (int index)
		{
			// The index is taken as a position in a fresh AllRooms query, the same query the
			// displayed list was built from.
			CurrentRoom = AllRooms [index];
			Initializer.deviceHandler.getDevicesInRoom (CurrentRoom, true);
		}

		// Adds a home by its thermostat code; email and nickname are null when this device is already paired.
		public void onAddRoomClicked (Func<string> key, Func<string> email, Func<string> nickname, object view, object[] inputs)
		{
			// The Func values are read inside the callback, so they give the inputs as they are
			// when the callback runs.
			Initializer.uidialogHandler.createDialog ("Add a Home", "OK", "Cancel", view, inputs, () => {
				if (email == null) {
					MobileRoomViewModel.createKeyWithToken (key (), keyHash, this);
				} else {
					// The nickname and email are stored before the request is sent, whatever its
					// outcome.
					Initializer.uipreferenceHandler.setString ("nickname", nickname ());
					Initializer.uipreferenceHandler.setString ("email", email ());
					MobileRoomViewModel.createKeyWithToken (key (), keyHash, email (), nickname (), Initializer.uidialogHandler.getDeviceType (), this);
				}
			});
		}

		public override void continueConnectionHandling (Connection connection)
		{
			// Replies are told apart only by their URL; any reply that is not for getRoomsForKey
			// is handled as a createKeyWithToken reply.
			if (connection.requestUrl.Contains ("getRoomsForKey")) {
				// A failed refresh leaves the stored rooms as they are.
				if (!connection.DidFail) {
					// A reply with null data counts as no rooms, which signs the device out in
					// keepRooms.
					keepRooms (((RoomForKeys)connection.JSON).data ?? new RoomForKey[0]);
				}
			} else if (connection.DidFail || !((CreateWithToken)connection.JSON).success) {
				Initializer.uidialogHandler.message ("Error", "This code could not be used to add a home. Please check it and try again.");
			} else {
				// A successful add is handed on to the welcome handler.
				Initializer.welcomeHandler.continueConnectionHandling (connection);
			}
		}

		void keepRooms (RoomForKey[] rooms)
		{
			// Takes a snapshot before deleting, so rows the server still lists can be found below
			// and updated in place.
			KeyRoomPropertyData[] kept = AllRooms;
			foreach (KeyRoomPropertyData row in kept) {
				if (!rooms.Any (r => r.SESInfoID == row.SESInfoID && r.RoomID == row.RoomID)) {
					SQLActions.deleteRow (row);
				}
			}
			foreach (RoomForKey room in rooms) {
				// A room matched by its pair keeps its row; otherwise a new row is made, with PKey
				// 0.
				KeyRoomPropertyData row = kept.FirstOrDefault (r => r.SESInfoID == room.SESInfoID && r.RoomID == room.RoomID) ?? new KeyRoomPropertyData ();
				row.SESInfoID = room.SESInfoID;
				row.RoomID = room.RoomID;
				row.PropertyID = room.PropertyID;
				row.PropertyName = room.PropertyName;
				row.RoomName = room.RoomName;
				// Permission names are joined with commas, so ["Master","User"] becomes
				// "Master,User" and null becomes "". QRCodeViewHandler splits this field again.
				row.PermissionName = string.Join (",", room.PermissionName ?? new string[0]);
				// PKey stays 0 until a row has been inserted, so 0 tells new rows apart from
				// existing ones.
				if (row.PKey == 0) {
					SQLActions.insert (row);
				} else {
					SQLActions.update (row);
				}
			}
			// An empty room list means the key gives no access, so the device is marked as not
			// authed and the welcome view opens.
			if (rooms.Length == 0) {
				Initializer.uipreferenceHandler.setBool ("is_authed", false);
				Initializer.uiverificationLooper.launchWelcomeView ();
			}
		}
	}
}
