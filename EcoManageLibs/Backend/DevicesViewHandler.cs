/*
 * Builds the current room's list of thermostats, switch groups, switches, outlet groups and
 * outlets from database rows. It hands name arrays to the UI and turns taps into rename or delete
 * dialogs whose callbacks write to name-override or group tables, then rebuild the list.
 * setDeviceList has to run before the getters or onDeviceSelected, because those read or index
 * into the cached list. Adding a group chains dialogs with one-shot timers: a group row is created
 * first, members are added as they are checked, and a refresh is scheduled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CrossSQL.SQLTables;

namespace EcoManageLibs.Backend
{
	/// <summary>
	/// Holds one cached list with no locking. Timer callbacks run on thread-pool threads, and some
	/// of them call setDeviceList too.
	/// </summary>
	public class DevicesViewHandler
	{
		/// <summary>
		/// Kept in a fixed order: thermostats, switch groups, single switches, outlet groups,
		/// single outlets. Filtering it by DeviceType therefore keeps each type's groups ahead of
		/// its singles.
		/// </summary>
		private List<DeviceOrGroup> deviceOrGroup = new List<DeviceOrGroup> ();

		// the pending dialog or refresh: a Timer that nothing references may be collected before it fires
		private Timer delay;

		/// <summary>
		/// ID holds a device PKey when GroupType is Single and a DeviceGroup GroupID when it is
		/// Group.
		/// </summary>
		internal class DeviceOrGroup
		{
			public int ID { get; set; }

			public GroupType GroupType { get; set; }

			public DeviceType DeviceType { get; set; }

			private string name;

			public string Name {
				// A null name reads as "", so the UI and the string concatenation in the delete
				// prompt never see null.
				get{ return name == null ? "" : name; }
				set {
					name = value;
				}
			}

			public DeviceOrGroup (int id, GroupType groupType, DeviceType deviceType, string name)
			{
				ID = id;
				GroupType = groupType;
				DeviceType = deviceType;
				this.name = name;
			}
		}

		public DevicesViewHandler ()
		{
		}

		/// <summary>
		/// The list is cleared before the room check, so with no current room the view ends up
		/// empty rather than stale.
		/// </summary>
		public void setDeviceList ()
		{
			deviceOrGroup.Clear ();
			// cleanUp queries every DeviceGroup with no room filter, so it removes member-less
			// groups in all rooms, not just this one.
			cleanUp ();
			if (RoomHandler.CurrentRoom == null) {
				return;
			}
			var thermostatQuery = CrossSQL.SQLActions.query<KeyRoomDeviceData> ("SELECT * FROM `KeyRoomDeviceData` WHERE `SESInfoID` = ? AND `RoomID` = ?", RoomHandler.CurrentRoom.SESInfoID, RoomHandler.CurrentRoom.RoomID).ToArray ();
			var allDeviceGroups = CrossSQL.SQLActions2.query<DeviceGroup> ("SELECT * FROM `DeviceGroup` WHERE `SESInfoID` = ? AND `RoomID` = ?", RoomHandler.CurrentRoom.SESInfoID, RoomHandler.CurrentRoom.RoomID);
			var switchDeviceGroups = allDeviceGroups.Where (g => g.Type == DeviceGroupType.Switch).ToArray ();
			var outletDeviceGroups = allDeviceGroups.Where (g => g.Type == DeviceGroupType.Outlet).ToArray ();
			var allDevices = CrossSQL.SQLActions.query<KeyRoomEcoDeviceData> ("SELECT * FROM `KeyRoomEcoDeviceData` WHERE `SESInfoID` = ? AND `RoomID` = ?", RoomHandler.CurrentRoom.SESInfoID, RoomHandler.CurrentRoom.RoomID);
			// A device is sorted by a case-insensitive substring of its type. "switch" makes it a
			// switch and "guard" makes it an outlet. A type containing both appears twice, and one
			// containing neither is left out.
			var switchDevices = allDevices.Where (d => d.DeviceType.ToLower ().Contains ("switch")).ToArray ();
			var outletDevices = allDevices.Where (d => d.DeviceType.ToLower ().Contains ("guard")).ToArray ();

            // thermostats need to be added first, followed by groups and then individual switches
			foreach (var thermostat in thermostatQuery) {
				deviceOrGroup.Add (new DeviceOrGroup (thermostat.PKey, GroupType.Single, DeviceType.Thermostat, getNameForThermostat (thermostat.PKey)));
			}
			foreach (var group in switchDeviceGroups) {
				deviceOrGroup.Add (new DeviceOrGroup (group.GroupID, GroupType.Group, DeviceType.Switch, group.GroupName));
			}
			foreach (var eco in switchDevices) {
				deviceOrGroup.Add (new DeviceOrGroup (eco.PKey, GroupType.Single, DeviceType.Switch, getNameForSwitch (eco.PKey)));
			}
			foreach (var group in outletDeviceGroups) {
				deviceOrGroup.Add (new DeviceOrGroup (group.GroupID, GroupType.Group, DeviceType.Outlet, group.GroupName));
			}
			foreach (var eco in outletDevices) {
				deviceOrGroup.Add (new DeviceOrGroup (eco.PKey, GroupType.Single, DeviceType.Outlet, getNameForOutlet (eco.PKey)));
			}
		}

		private void cleanUp ()
		{
			// ToArray materialises the groups before any rows are deleted inside the loop.
			var allDeviceGroups = CrossSQL.SQLActions2.query<DeviceGroup> ("SELECT * FROM `DeviceGroup`").ToArray ();
			foreach (var group in allDeviceGroups) {
				// Fewer than one member row means the group is empty, and it is deleted.
				if (CrossSQL.SQLActions2.query<DeviceGroupDevice> ("SELECT * FROM `DeviceGroupDevice` WHERE `GroupID` = ?", group.GroupID).ToArray ().Length < 1) {
					CrossSQL.SQLActions2.deleteRow (group);
				}
			}
		}

		public string[] getStats ()
		{
			// Thermostat names come back in list order, so the position of a name is the index
			// that onDeviceSelected expects for Thermostat.
			return deviceOrGroup.Where (d => d.DeviceType == DeviceType.Thermostat).Select (d => d.Name).ToArray ();
		}

		/// <summary>
		/// Returns groups first, then single switches. onDeviceSelected filters the list in the
		/// same order, so row positions line up. With 2 groups and 3 switches, index 3 is the
		/// second single switch.
		/// </summary>
		public NameAndType[] getSwitches ()
		{
			List<NameAndType> names = new List<NameAndType> ();
			var groups = deviceOrGroup.Where (d => d.DeviceType == DeviceType.Switch && d.GroupType == GroupType.Group);
			var switches = deviceOrGroup.Where (d => d.DeviceType == DeviceType.Switch && d.GroupType == GroupType.Single);
			foreach (var group in groups) {
				names.Add (new NameAndType (GroupType.Group, group.Name));
			}
			foreach (var single in switches) {
				names.Add (new NameAndType (GroupType.Single, single.Name));
			}
			return names.ToArray ();
		}

		/// <summary>
		/// Same ordering rule as getSwitches, applied to outlets.
		/// </summary>
		public NameAndType[] getOutlets ()
		{
			List<NameAndType> names = new List<NameAndType> ();
			var groups = deviceOrGroup.Where (d => d.DeviceType == DeviceType.Outlet && d.GroupType == GroupType.Group);
			var outlets = deviceOrGroup.Where (d => d.DeviceType == DeviceType.Outlet && d.GroupType == GroupType.Single);
			foreach (var group in groups) {
				names.Add (new NameAndType (GroupType.Group, group.Name));
			}
			foreach (var single in outlets) {
				names.Add (new NameAndType (GroupType.Single, single.Name));
			}
			return names.ToArray ();
		}

		/// <summary>
		/// A negative index, or one past the end of the filtered array, does nothing. The callbacks
		/// capture the array taken here, so they act on the entry that was tapped even after the
		/// list is rebuilt.
		/// </summary>
		public void onDeviceSelected (DeviceType type, int index)
		{
			if (index >= 0) {
				if (type == DeviceType.Thermostat) {
					var thermostats = deviceOrGroup.Where (d => d.DeviceType == DeviceType.Thermostat).ToArray ();
					if (index < thermostats.Length) {
						// The third argument is null for thermostats and single devices. Only
						// groups get a delete callback.
						Initializer.uidevicesViewHandler.displayNameDialog (thermostats [index].Name, (name) => {
							// After writing the override, the list is rebuilt from the database
							// and the table is reset so the new name shows.
							setNameForThermostat (thermostats [index].ID, name);
							setDeviceList ();
							Initializer.uidevicesViewHandler.resetTable ();
						}, null);
					}
				} else if (type == DeviceType.Switch) {
					var switches = deviceOrGroup.Where (d => d.DeviceType == DeviceType.Switch).ToArray ();
					if (index < switches.Length) {
						if (switches [index].GroupType == GroupType.Group) {
							Initializer.uidevicesViewHandler.displayNameDialog (switches [index].Name, (name) => {
								setNameForGroup (switches [index].ID, name);
								setDeviceList ();
								Initializer.uidevicesViewHandler.resetTable ();
							}, () => {
								// Deletion needs a second confirmation. On "Yes", the group's
								// member rows and the group row are removed, then the list is
								// rebuilt.
								Initializer.uidialogHandler.createConfirmDialog ("Confirm Delete", "Are you sure you want to delete the device group \"" + switches [index].Name + "\"?", "Yes", "No", () => {
									deleteGroup (switches [index].ID);
									setDeviceList ();
									Initializer.uidevicesViewHandler.resetTable ();
								}, null, false);
							});
						} else {
							Initializer.uidevicesViewHandler.displayNameDialog (switches [index].Name, (name) => {
								setNameForSwitch (switches [index].ID, name);
								setDeviceList ();
								Initializer.uidevicesViewHandler.resetTable ();
							}, null);
						}
					}
				} else if (type == DeviceType.Outlet) {
					var outlets = deviceOrGroup.Where (d => d.DeviceType == DeviceType.Outlet).ToArray ();
					if (index < outlets.Length) {
						if (outlets [index].GroupType == GroupType.Group) {
							Initializer.uidevicesViewHandler.displayNameDialog (outlets [index].Name, (name) => {
								setNameForGroup (outlets [index].ID, name);
								setDeviceList ();
								Initializer.uidevicesViewHandler.resetTable ();
							}, () => {
								Initializer.uidialogHandler.createConfirmDialog ("Confirm Delete", "Are you sure you want to delete the device group \"" + outlets [index].Name + "\"?", "Yes", "No", () => {
									deleteGroup (outlets [index].ID);
									setDeviceList ();
									Initializer.uidevicesViewHandler.resetTable ();
								}, null, false);
							});
						} else {
							// The outlet rename goes to OutletNameOverride, separate from the
							// switch overrides, even though both kinds come from
							// KeyRoomEcoDeviceData.
							Initializer.uidevicesViewHandler.displayNameDialog (outlets [index].Name, (name) => {
								setNameForOutlet (outlets [index].ID, name);
								setDeviceList ();
								Initializer.uidevicesViewHandler.resetTable ();
							}, null);
						}
					}
				}
			}
		}

		/// <summary>
		/// Group options appear only for a device type with more than one single device. With 2
		/// switches and 1 outlet, the menu offers Light Group or Thermostat.
		/// </summary>
		public void onAddGroupSelected ()
		{
			// Shared by both flows. The member callback can run once per index, and this flag
			// makes only the first one schedule the refresh.
			var didSetDeviceList = false;
			var proceedWithSwitch = new Action (() => {
				Initializer.uidevicesViewHandler.getNameForGroup ((groupName) => {
					// The single switches are captured before the dialog, so a checkbox index maps
					// straight into this array.
					var switches = deviceOrGroup.Where (d => d.DeviceType == DeviceType.Switch && d.GroupType == GroupType.Single).ToArray ();
					var names = switches.Select (d => d.Name).ToArray ();
					var groupID = createGroup (DeviceType.Switch, groupName);
					// -1 means a group with this name already exists in the room. The flow stops
					// without showing a dialog.
					if (groupID == -1) {
						return;
					}
					// A one-shot delay: a due time of 1000 ms and a period of -1 ms, so the timer
					// never repeats.
					delay = new Timer (o => {
						Initializer.uidialogHandler.createCheckboxDialog (names, "Select Switches for Group", "", "Cancel", "OK", (index) => {
							// Cancel deletes the group that was just inserted, so an abandoned
							// creation leaves no empty group behind.
							deleteGroup (groupID);
						}, (index) => {
							// Each checked index adds one DeviceGroupDevice row, using the
							// switch's PKey as DeviceID.
							insertDeviceIntoGroup (groupID, switches [index].ID);
							if (!didSetDeviceList) {
								didSetDeviceList = true;
								// The rebuild runs once, one second after the first member is
								// inserted, so the new group appears in the table.
								delay = new Timer (oo => {
									setDeviceList ();
									Initializer.uidevicesViewHandler.resetTable ();
								}, null, TimeSpan.FromMilliseconds (1000), TimeSpan.FromMilliseconds (-1));
							}
						});
					}, null, TimeSpan.FromMilliseconds (1000), TimeSpan.FromMilliseconds (-1));
				});
			});
			// Mirrors the switch flow, but with outlets, the outlet dialog title and an Outlet
			// group type.
			var proceedWithOutlet = new Action (() => {
				Initializer.uidevicesViewHandler.getNameForGroup ((groupName) => {
					var outlets = deviceOrGroup.Where (d => d.DeviceType == DeviceType.Outlet && d.GroupType == GroupType.Single).ToArray ();
					var names = outlets.Select (d => d.Name).ToArray ();
					var groupID = createGroup (DeviceType.Outlet, groupName);
					if (groupID == -1) {
						return;
					}
					delay = new Timer (o => {
						Initializer.uidialogHandler.createCheckboxDialog (names, "Select Outlets for Group", "", "Cancel", "OK", (index) => {
							deleteGroup (groupID);
						}, (index) => {
							insertDeviceIntoGroup (groupID, outlets [index].ID);
							if (!didSetDeviceList) {
								didSetDeviceList = true;
								delay = new Timer (oo => {
									setDeviceList ();
									Initializer.uidevicesViewHandler.resetTable ();
								}, null, TimeSpan.FromMilliseconds (1000), TimeSpan.FromMilliseconds (-1));
							}
						});
					}, null, TimeSpan.FromMilliseconds (1000), TimeSpan.FromMilliseconds (-1));
				});
			});
			// The thermostat path offers two choices: a 4-digit code or a QR scan. The token
			// dialog opens after a 500 ms one-shot delay, while the scanner opens at once.
			var proceedNormally = new Action (() => {
				Initializer.uidialogHandler.createConfirmDialog ("Enter Your Code", "Connect to your thermostat with a QR Code or a 4-Digit Code. These can be can be obtained from your property manager or the master user in the house", "4-Digit Code", "QR Code", () => {
					delay = new Timer (o => {
						Initializer.uidevicesViewHandler.showTokenDialog ();
					}, null, TimeSpan.FromMilliseconds (500), TimeSpan.FromMilliseconds (-1));
				}, () => {
					Initializer.uidevicesViewHandler.showQRCodeScanner ();
				}, true);
			});
			// More than one single switch is needed before a light group is offered.
			var hasMultipleLights = deviceOrGroup.Where (d => d.DeviceType == DeviceType.Switch && d.GroupType == GroupType.Single).ToArray ().Length > 1;
			var hasMultiplePwr = deviceOrGroup.Where (d => d.DeviceType == DeviceType.Outlet && d.GroupType == GroupType.Single).ToArray ().Length > 1;
			if (hasMultipleLights || hasMultiplePwr) {
				if (hasMultipleLights && hasMultiplePwr) {
					Initializer.uidialogHandler.createConfirmDialog ("Add a new ...", "", "Light Group", "Power Group", "Thermostat", proceedWithSwitch, proceedWithOutlet, proceedNormally, true);
				} else if (hasMultipleLights) {
					Initializer.uidialogHandler.createConfirmDialog ("Add a new ...", "", "Light Group", "Thermostat", proceedWithSwitch, proceedNormally, true);
				} else if (hasMultiplePwr) {
					Initializer.uidialogHandler.createConfirmDialog ("Add a new ...", "", "Power Group", "Thermostat", proceedWithOutlet, proceedNormally, true);
				}
			} else {
				// With fewer than two singles of each type, no group choice is shown and the
				// code-entry dialog opens directly.
				proceedNormally ();
			}
		}

		/// <summary>
		/// Name precedence is the first ThermostatNameOverride row, then the device row's Room
		/// field, then "" when neither row exists. Both queries run every time.
		/// </summary>
		public string getNameForThermostat (int id)
		{
			var devices = CrossSQL.SQLActions.query<KeyRoomDeviceData> ("SELECT * FROM `KeyRoomDeviceData` WHERE `PKey` = ?", id).ToArray ();
			var overrides = CrossSQL.SQLActions2.query<ThermostatNameOverride> ("SELECT * FROM `ThermostatNameOverride` WHERE `PKey` = ?", id).ToArray ();
			if (overrides.Length == 0) {
				if (devices.Length == 0) {
					return "";
				}
				return devices [0].Room;
			} else {
				return overrides [0].Name;
			}
		}

		/// <summary>
		/// Same precedence as thermostats, using SwitchNameOverride over KeyRoomEcoDeviceData.
		/// </summary>
		public string getNameForSwitch (int id)
		{
			var devices = CrossSQL.SQLActions.query<KeyRoomEcoDeviceData> ("SELECT * FROM `KeyRoomEcoDeviceData` WHERE `PKey` = ?", id).ToArray ();
			var overrides = CrossSQL.SQLActions2.query<SwitchNameOverride> ("SELECT * FROM `SwitchNameOverride` WHERE `PKey` = ?", id).ToArray ();
			if (overrides.Length == 0) {
				if (devices.Length == 0) {
					return "";
				}
				return devices [0].Room;
			} else {
				return overrides [0].Name;
			}
		}

		/// <summary>
		/// Same precedence, using OutletNameOverride over KeyRoomEcoDeviceData.
		/// </summary>
		public string getNameForOutlet (int id)
		{
			var devices = CrossSQL.SQLActions.query<KeyRoomEcoDeviceData> ("SELECT * FROM `KeyRoomEcoDeviceData` WHERE `PKey` = ?", id).ToArray ();
			var overrides = CrossSQL.SQLActions2.query<OutletNameOverride> ("SELECT * FROM `OutletNameOverride` WHERE `PKey` = ?", id).ToArray ();
			if (overrides.Length == 0) {
				if (devices.Length == 0) {
					return "";
				}
				return devices [0].Room;
			} else {
				return overrides [0].Name;
			}
		}

		/// <summary>
		/// Acts as an upsert keyed by PKey: it inserts when no override exists and otherwise
		/// rewrites the first matching row.
		/// </summary>
		private void setNameForThermostat (int id, string name)
		{
			var overrides = CrossSQL.SQLActions2.query<ThermostatNameOverride> ("SELECT * FROM `ThermostatNameOverride` WHERE `PKey` = ?", id).ToArray ();
			if (overrides.Length == 0) {
				CrossSQL.SQLActions2.insert<ThermostatNameOverride> (new ThermostatNameOverride (){ PKey = id, Name = name });
			} else {
				var rowLine = overrides [0];
				rowLine.Name = name;
				CrossSQL.SQLActions2.update (rowLine);
			}
		}

		private void setNameForSwitch (int id, string name)
		{
			var overrides = CrossSQL.SQLActions2.query<SwitchNameOverride> ("SELECT * FROM `SwitchNameOverride` WHERE `PKey` = ?", id).ToArray ();
			if (overrides.Length == 0) {
				CrossSQL.SQLActions2.insert<SwitchNameOverride> (new SwitchNameOverride (){ PKey = id, Name = name });
			} else {
				var rowLine = overrides [0];
				rowLine.Name = name;
				CrossSQL.SQLActions2.update (rowLine);
			}
		}

		private void setNameForOutlet (int id, string name)
		{
			var overrides = CrossSQL.SQLActions2.query<OutletNameOverride> ("SELECT * FROM `OutletNameOverride` WHERE `PKey` = ?", id).ToArray ();
			if (overrides.Length == 0) {
				CrossSQL.SQLActions2.insert<OutletNameOverride> (new OutletNameOverride (){ PKey = id, Name = name });
			} else {
				var rowLine = overrides [0];
				rowLine.Name = name;
				CrossSQL.SQLActions2.update (rowLine);
			}
		}

		/// <summary>
		/// An unknown GroupID is silently ignored.
		/// </summary>
		private void setNameForGroup (int id, string name)
		{
			var groups = CrossSQL.SQLActions2.query<DeviceGroup> ("SELECT * FROM `DeviceGroup` WHERE `GroupID` = ?", id).ToArray ();
			if (groups.Length != 0) {
				var rowLine = groups [0];
				rowLine.GroupName = name;
				CrossSQL.SQLActions2.update (rowLine);
			}
		}

		/// <summary>
		/// Group names are unique per SESInfoID and RoomID, and -1 signals a clash. Any type other
		/// than Outlet is stored as a Switch group.
		/// </summary>
		private int createGroup (DeviceType type, string name)
		{
			var currentRoom = RoomHandler.CurrentRoom;
			var groups = CrossSQL.SQLActions2.query<DeviceGroup> ("SELECT * FROM `DeviceGroup` WHERE `SESInfoID` = ? AND `RoomID` = ? AND `GroupName` = ?", currentRoom.SESInfoID, currentRoom.RoomID, name).ToArray ();
			if (groups.Length != 0) {
				return -1;
			}
			CrossSQL.SQLActions2.insert<DeviceGroup> (new DeviceGroup () { GroupName = name, RoomID = currentRoom.RoomID, SESInfoID = currentRoom.SESInfoID, Type = type == DeviceType.Outlet ? DeviceGroupType.Outlet : DeviceGroupType.Switch });
			// The new GroupID is read back by name, which the uniqueness check above makes
			// unambiguous, so index 0 is the row just inserted.
			return CrossSQL.SQLActions2.query<DeviceGroup> ("SELECT * FROM `DeviceGroup` WHERE `GroupName` = ? AND `RoomID` = ? AND `SESInfoID` = ?", name, currentRoom.RoomID, currentRoom.SESInfoID).ToArray () [0].GroupID;
		}

		private void insertDeviceIntoGroup (int groupId, int deviceId)
		{
			CrossSQL.SQLActions2.insert<DeviceGroupDevice> (new DeviceGroupDevice (){ GroupID = groupId, DeviceID = deviceId });
		}

		/// <summary>
		/// Member rows are removed before the group row, so no DeviceGroupDevice row is left
		/// pointing at a missing group.
		/// </summary>
		private void deleteGroup (int id)
		{
			CrossSQL.SQLActions2.query<DeviceGroupDevice> ("DELETE FROM `DeviceGroupDevice` WHERE `GroupID` = ?", id);
			CrossSQL.SQLActions2.query<DeviceGroup> ("DELETE FROM `DeviceGroup` WHERE `GroupID` = ?", id);
		}
	}
}
