/*
 * Manages the other users that share access to this key's rooms. initialize asks the server for
 * the user list, and continueConnectionHandling receives it, keeps it in jsonData and shows it;
 * any other reply asks for the list again. removeSelf and deleteUser open dialogs whose callbacks
 * remove, demote or promote access one room at a time.
 */
using CrossSQL.SQLTables;
using ZalvaDor;
using ZalvaDor.JSONObjects;
using UsersForKey = ZalvaDor.JSONObjects.UsersForKey;
using ZalvaDor.MobileRoomViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using static CrossSQL.SQLActions;
using static ZalvaDor.MobileRoomViewModels.MobileRoomViewModel;

namespace EcoManageLibs.Backend
{
    public class UserHandler : BaseConnectionHandler

    {
        /// <summary>
        /// Filled by continueConnectionHandling; deleteUser indexes into it, so it must be loaded
        /// first.
        /// </summary>
        public UserForKey[] jsonData;
        public void initialize()
        {
            MobileRoomViewModel.getUsersForKey(RoomHandler.keyHash, this);
        }
        /// <summary>
        /// Offers removal or demotion of the current user for each locally known room. With several
        /// rooms, a checkbox dialog passes each chosen index x back to the callbacks; with one
        /// room, a confirm dialog acts on it directly. Key ID 0 is used for the current user.
        /// </summary>
        public void removeSelf()
        {
            var rooms = query<KeyRoomPropertyData>("SELECT * FROM KeyRoomPropertyData").ToArray();

            var values = rooms.Select(r => r.PropertyName + ": " + r.RoomName).ToArray();
            if (rooms.Length > 1)
            {
                Initializer.uidialogHandler.createCheckboxDialog(values, "Editing this device", "Cancel", "Remove", "Demote",
                    x => {
                        var room = rooms[x];
                        MobileRoomViewModel.removeUserAccessFromRoom(RoomHandler.keyHash, 0, room.SESInfoID, room.RoomID, this);
                    }, x =>
                    {
                        var room = rooms[x];
                        MobileRoomViewModel.demoteSelf(RoomHandler.keyHash, room.SESInfoID, room.RoomID, this);
                    });
            }
            else if (rooms.Length > 0)
            {
                Initializer.uidialogHandler.createConfirmDialog("Editing this device", "",
                    "Remove", "Demote", () => {
                        MobileRoomViewModel.removeUserAccessFromRoom(RoomHandler.keyHash, 0, rooms[0].SESInfoID, rooms[0].RoomID, this);
                    }, () =>
                    {
                        MobileRoomViewModel.demoteSelf(RoomHandler.keyHash, rooms[0].SESInfoID, rooms[0].RoomID, this);
                    }, true);
            }
        }
        /// <summary>
        /// Collects the rooms named in the user's relations that also exist locally, then offers
        /// remove or promote for them. The callbacks read jsonData[index] when they run, not when
        /// the dialog is built.
        /// </summary>
        public void deleteUser(int index)
        {
            var userRooms = new List<KeyRoomPropertyData>();
            List<String> ids = new List<String>();
            foreach (var item in jsonData[index].UserRelations)
            {
                var rooms = query<KeyRoomPropertyData>("SELECT * FROM KeyRoomPropertyData WHERE SESInfoID = ? AND RoomID = ?", item.SESInfoID, item.RoomID).ToArray();
                if (rooms.Length > 0)
                {
                    //for some reason the same device and room will be listed twice so making sure it does not duplicate values
                    String id = (rooms[0].PropertyID).ToString() + ":" + (rooms[0].RoomID).ToString();
                    if (!ids.Contains(id))
                    {
                        ids.Add(id);
                        userRooms.Add(rooms[0]);

                    }
                }
            }

            var values = userRooms.Select(r => r.PropertyName + ": " + r.RoomName).ToArray();
            if (values.Length > 1)
            {
                Initializer.uidialogHandler.createCheckboxDialog(values, "Editing " + jsonData[index].Name + " (" + jsonData[index].DeviceAgent + ")", "Cancel", "Remove", "Promote",
                    x =>
                    {
                        var room = userRooms[x];
                        MobileRoomViewModel.removeUserAccessFromRoom(RoomHandler.keyHash, jsonData[index].MobileRoomKeyID, room.SESInfoID, room.RoomID, this);
                    }, x =>
                    {
                        var room = userRooms[x];
                        MobileRoomViewModel.promoteUser(RoomHandler.keyHash, jsonData[index].MobileRoomKeyID, room.SESInfoID, room.RoomID, this);
                    });
            }
            else if (values.Length > 0)
            {
                Initializer.uidialogHandler.createConfirmDialog("Editing " + jsonData[index].Name + " (" + jsonData[index].DeviceAgent + ")", "",
                    "Remove", "Promote", () => {
                        MobileRoomViewModel.removeUserAccessFromRoom(RoomHandler.keyHash, jsonData[index].MobileRoomKeyID, userRooms[0].SESInfoID, userRooms[0].RoomID, this);
                    }, () =>
                    {
                        MobileRoomViewModel.promoteUser(RoomHandler.keyHash, jsonData[index].MobileRoomKeyID, userRooms[0].SESInfoID, userRooms[0].RoomID, this);
                    }, true);
            }

        }

        public override void continueConnectionHandling(Connection connection)
        {
            // The type check is exact, so a subclass of UsersForKey also takes the refresh branch.
            if (connection.JSON.GetType() == typeof(UsersForKey))
            {
                jsonData = ((UsersForKey) connection.JSON).data;
                Initializer.uiusersHandler.displayUsers(jsonData);
            }
            else //refresh in case something goes wrong
            {
                MobileRoomViewModel.getUsersForKey(RoomHandler.keyHash, this);
            }
        }

    }
}
