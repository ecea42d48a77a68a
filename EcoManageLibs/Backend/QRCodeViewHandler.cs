using System;
using System.Linq;
using CrossSQL;
using CrossSQL.SQLTables;

namespace EcoManageLibs.Backend
{
	/// <summary>
	/// Sharing a home by QR code: the homes this device is a master user of, and for the chosen one the
	/// "SESInfoID:RoomID" that the QR code carries after the key hash.
	/// </summary>
	public class QRCodeViewHandler
	{
		/// <summary>
		/// Starts empty, so onSpinnerChange before onCreate does nothing.
		/// </summary>
		KeyRoomPropertyData[] rooms = new KeyRoomPropertyData[0];

		public void onCreate ()
		{
			rooms = getMasterRooms ();
			Initializer.uiqrCodeViewHandler.setRoomSpinner (rooms.Select (r => r.PropertyName + ": " + r.RoomName).ToArray ());
			// Shows the first home's code; with no master homes, the index check skips it.
			onSpinnerChange (0);
		}

		public void onSpinnerChange (int position)
		{
			if (position >= 0 && position < rooms.Length) {
				Initializer.uiqrCodeViewHandler.setImageBitmap (rooms [position].SESInfoID + ":" + rooms [position].RoomID);
			}
		}

		public bool checkMasterUser ()
		{
			return getMasterRooms ().Length > 0;
		}

		// The rooms whose permissions from the server (RoomForKey.PermissionName) include "Master".
		static KeyRoomPropertyData[] getMasterRooms ()
		{
			return SQLActions.query<KeyRoomPropertyData> ("SELECT * FROM KeyRoomPropertyData")
				.Where (r => (r.PermissionName ?? "").Split (',').Any (p => p.Trim ().Equals ("Master", StringComparison.OrdinalIgnoreCase))).ToArray ();
		}
	}
}
