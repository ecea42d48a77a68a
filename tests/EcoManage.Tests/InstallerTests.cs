/*
 * Starts a CloudServer for each test and logs in as the installer through LoginViewModel. It then
 * drives ZalvaDor view models and checks what they leave in the static Session. Every view-model
 * request reports to the shared Handler. Call sends one request and takes its Connection with
 * handler.Next, so requests and Next calls are paired in order. Command adds a second round trip
 * that reads the queued command's result. The tests cover property listings, room and device
 * changes, thermostat and EcoSwitch commands, reports, tickets and the alratia login.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Server;
using Xunit;
using ZalvaDor;
using ZalvaDor.InstallerViewModels;
using ZalvaDor.JSONObjects;
using ZalvaDor.ViewModels;

namespace EcoManage.Tests
{
    // The installer/admin API of ZalvaDor (API key) through its view models, against the in-process server stand-in.
    [Collection("App")]
    public class InstallerTests : IDisposable
    {
        readonly CloudServer server = new CloudServer();
        readonly ZalvaDorTests.Handler handler = new ZalvaDorTests.Handler();

        public InstallerTests()
        {
            server.Start();
            // ECOMANAGE_API_URL points the ZalvaDor requests at this server's URL.
            Environment.SetEnvironmentVariable("ECOMANAGE_API_URL", server.Url);
            Call(() => LoginViewModel.logInClicked("installer", "ecosmart", handler));
            // The connection from receiveApiKey is taken with handler.Next without being checked.
            // finishLogin runs only after that connection has been consumed.
            LoginViewModel.receiveApiKey(handler);
            handler.Next();
            LoginViewModel.finishLogin();
        }

        public void Dispose()
        {
            server.Dispose();
        }

        /// <summary>
        /// Sends one request and takes the next finished Connection from the handler. It asserts
        /// the request failed exactly when fails is true, showing ErrorMsg if not.
        /// </summary>
        Connection Call(Action send, bool fails = false)
        {
            send();
            Connection connection = handler.Next();
            Assert.True(fails == connection.DidFail, connection.ErrorMsg);
            return connection;
        }

        // A session command, then its queue entry's result.
        void Command(Action send, string result)
        {
            Call(send);
            Call(() => Commands.commandCallback(handler));
            Assert.Equal(result, Commands.parseCommandResultMessage()[0]);
        }

        [Fact]
        public void ThePropertysRoomsDevicesInventoryTasksAndGroupAreListed()
        {
            Call(() => PropertySelectionViewModel.refresh(handler));
            Property property = Assert.Single(Session.jsonGetAllNTSEChildren.data);
            PropertySelectionViewModel.selectProperty(property.ID, property.PropertyName);
            // search returns the matching IDs first. "court" keeps Maple Court's 10161 and drops
            // Elm Park.
            Assert.Equal(new[] { 10161 }, (int[])PropertySelectionViewModel.search("court", new[] { 10161, 10170 }, new[] { "Maple Court", "Elm Park" })[0]);

            Call(() => PropertySelectionViewModel.getRoomsForProperty(Session.propertyID, handler));
            Assert.Equal(new[] { "Living Room", "Bedroom" }, Session.jsonRooms.data.Select(r => r.RoomName));
            Call(() => PropertySelectionViewModel.getDevicesForProperty(Session.propertyID, handler));
            // The property has 10 devices, and device 2524 carries one attached ECO_SURE_PLUG_US.
            Assert.Equal(10, Session.jsonRoomDevices.data.Length);
            Assert.Equal("ECO_SURE_PLUG_US", Assert.Single(Session.jsonRoomDevices.data.Single(d => d.DeviceID == 2524).AttachedDevice).DeviceType);
            // getDevicesForRoom replaces Session.jsonRoomDevices with room 101's three devices, in
            // the order given.
            Call(() => RoomSelectionViewModel.getDevicesForRoom(Session.propertyID, 101, handler));
            Assert.Equal(new[] { 2524, 3101, 3102 }, Session.jsonRoomDevices.data.Select(d => d.DeviceID));

            Call(() => PropertySelectionViewModel.getInventoryListForProperty(Session.propertyID, handler));
            Assert.Equal(2, Session.jsonInventoryItems.data.Length);
            Call(() => RoomSelectionViewModel.getInventoryForProperties(new[] { Session.propertyID }, handler));
            // The per-properties inventory call also yields two items, compared here by ItemID
            // order.
            Assert.Equal(new[] { "LCM-27995", "ESW-01001" }, Session.jsonInventoryItems.data.Select(i => i.ItemID));
            Call(() => PropertySelectionViewModel.getTasksForProperty(Session.propertyID, handler));
            Assert.Equal(new[] { "Done", "Open" }, Session.jsonInstallerTaskJoins.data.Select(t => t.TaskStatus));
            Call(() => RoomSelectionViewModel.getTasksForRoom(101, handler));
            Assert.Equal(2, Assert.Single(Session.jsonInstallerTaskLists.data).InstallerTask.Length);
            Call(() => RoomSelectionViewModel.getPropertyGroup(Session.propertyID, handler));
            Assert.Equal(new[] { 10161, 10162 }, Session.jsonConsolePropertiesInGroup.data.Select(g => g.ID));
        }

        [Fact]
        public void AnUnknownPropertyIsNotFoundAndACallWithoutAnApiKeyIsUnauthorized()
        {
            // A failed rooms request leaves Session.jsonRooms null. Clearing Session.apiKey turns
            // the next refresh into Unauthorized.
            Assert.Equal("Unknown property 99999", Call(() => PropertySelectionViewModel.getRoomsForProperty(99999, handler), true).ErrorMsg);
            Assert.Null(Session.jsonRooms);
            Session.apiKey = null;
            Assert.Equal("Unauthorized", Call(() => PropertySelectionViewModel.refresh(handler), true).ErrorMsg);
        }

        [Fact]
        public void RoomsDevicesAndAttachedDevicesAreCreatedUpdatedAndDeleted()
        {
            int property = Session.propertyID;
            // validateDevice takes the address by ref and rewrites it in place. Element 0 of its
            // result is the validity flag.
            string address = "027997"; // a six-hex short address gets its device type's prefix
            Assert.True((bool)new DevicesViewModel().validateDevice(0, 0, ref address, "Kitchen")[0]);
            Assert.Equal("FE027997", address);
            Call(() => RoomSelectionViewModel.createRoom(property, "Kitchen", handler));
            // Each insert puts the new ID into its own Session insert result, and the later steps
            // reuse it.
            int room = Session.jsonRoomInserts.data[0].RoomID;
            Call(() => SyncViewModel.updateRoom(0, room, property, "Kitchen & Dining", true, 1, 2, handler));
            Call(() => SyncViewModel.insertSEDevice(0, property, room, "0x0007813700027997", "LCM1000", "Kitchen", "", handler));
            int device = Session.jsonSEDeviceInserts.data[0].DeviceID;
            Call(() => DevicesViewModel.insertAttachedDevice(property, device, "10849283", "ECO_SURE_PLUG_US", handler));
            int attached = Session.jsonAttachedDeviceInserts.data[0].AttachedDeviceID;
            Call(() => DevicesViewModel.updateSEDevice(property, device, "0x0007813700027997", "Kitchen thermostat", "by the fridge", "LCM1000", handler));
            Call(() => SyncViewModel.updateAttachedDevice(0, property, attached, device, "10849284", "ECO_SURE_PLUG_US", handler));

            Call(() => PropertySelectionViewModel.getRoomsForProperty(property, handler));
            // The rename from updateRoom, the name and notes from updateSEDevice, and the new MAC
            // from updateAttachedDevice all show on the next reads.
            Assert.Equal("Kitchen & Dining", Session.jsonRooms.data.Single(r => r.RoomID == room).RoomName);
            Call(() => RoomSelectionViewModel.getDevicesForRoom(property, room, handler));
            RoomDevice added = Assert.Single(Session.jsonRoomDevices.data);
            Assert.Equal(("Kitchen thermostat", "by the fridge", "10849284"), (added.Room, added.Notes, Assert.Single(added.AttachedDevice).MACAddress));

            // The attached device goes first, then its device, then the room. The boolean tells
            // deleteFromDB which kind of record the ID names.
            Call(() => DevicesViewModel.deleteFromDB(attached, property, true, handler));
            Call(() => DevicesViewModel.deleteFromDB(device, property, false, handler));
            Call(() => RoomSelectionViewModel.deleteRoom(property, room, handler));
            Call(() => PropertySelectionViewModel.getRoomsForProperty(property, handler));
            Assert.DoesNotContain(room, Session.jsonRooms.data.Select(r => r.RoomID));
            // Deleting the same device a second time fails with the server's Unknown device
            // message.
            Assert.Equal("Unknown device " + device, Call(() => DevicesViewModel.deleteFromDB(device, property, false, handler), true).ErrorMsg);
        }

        [Fact]
        public void TheSelectedThermostatAndEcoSwitchFollowTheSessionsCommands()
        {
            // parseActiveProfile is called once after selectDevice, before the parse methods read
            // mode, occupancy, humidity, limits, fan speeds and profile names.
            Call(() => DeviceSelectionViewModel.selectDevice(2524, "Living Room", "0x0007813700027995", handler));
            ThermostatViewModel.parseActiveProfile();
            Assert.Equal(("Cool", "Occupied", "45%"), (ThermostatViewModel.parseMode(), ThermostatViewModel.parseOccupancy(), ThermostatViewModel.parseHumidity()));
            Assert.Equal(new[] { 60, 85 }, ThermostatViewModel.parseMinMax());
            Assert.Equal(new[] { "Auto", "Low", "High" }, ThermostatViewModel.parseFanSpeeds());
            Assert.Equal(new[] { "Home", "Away", "Sleep", "Vacation" }, ThermostatViewModel.parseProfileNames());

            Command(() => ThermostatViewModel.switchMode(handler, "Heat"), "Success");
            Command(() => ThermostatViewModel.switchFanSpeed(handler, "High"), "Success");
            // Switching to profile 5 is queued, but the queue entry's result is Error.
            Command(() => ThermostatViewModel.switchProfile(handler, 5), "Error");
            // setPointUp returns the new set point: 72 raised by one is 73, inside the 85 and 60
            // limits passed in.
            Command(() => Assert.Equal(73, ThermostatViewModel.setPointUp(false, 85, 60, 72, handler)), "Success");
            Call(() => ThermostatViewModel.refresh(handler));
            // After refresh the thermostat reports Heat, fan state 2 and the 73 set point.
            Assert.Equal(("Heat", 2, 73), (ThermostatViewModel.parseMode(), ThermostatViewModel.parseFanState(), Session.jsonGetDeviceAndEMS.data[0].UserSetPoint));

            Call(() => DeviceSelectionViewModel.selectDevice(3101, "Living Room EcoSwitch", "0x00078137E3001001", handler));
            EcoDeviceViewModel.EcoSwitchValues values = EcoDeviceViewModel.getEcoSwitchValues(Session.jsonEcoDevices.data[0]);
            Assert.Equal((2, 250f), (values.relayStatus, values.switchCurrent)); // on: its load
            server.State(s => s["EcoDevices"][0]["DateTime"] = "2025-03-05 08:00:00"); // its last report is older than the live data
            // refreshDataStream runs before refresh, so the refresh has live data to use in place
            // of the older report.
            Call(() => EcoDeviceViewModel.refreshDataStream(Session.propertyID, Session.macAddress, handler));
            Call(() => EcoDeviceViewModel.refresh(Session.propertyID, 3101, handler));
            Assert.Equal(250f, EcoDeviceViewModel.getEcoSwitchValues(Session.jsonEcoDevices.data[0]).switchCurrent); // the live reading
            // Turning the relay off gives relayStatus 0 and current 0 at 120 volts. The last
            // refreshDataStream call only has to succeed.
            Command(() => ZalvaDor.ViewModels.EcoDevice.switchLCMState(handler, true, false), "Success");
            Call(() => EcoDeviceViewModel.refresh(Session.propertyID, 3101, handler)); // the instant readings (no stream since)
            values = EcoDeviceViewModel.getEcoSwitchValues(Session.jsonEcoDevices.data[0]);
            Assert.Equal((0, 120f, 0f), (values.relayStatus, values.volts, values.switchCurrent));
            Call(() => EcoDeviceViewModel.refreshDataStream(Session.propertyID, Session.macAddress, handler));
        }

        [Fact]
        public void ThePropertysReportsAndRecentCommandsAreShown()
        {
            int property = Session.propertyID;
            Call(() => MonthlyPerformanceViewModel.getMonthlyPerformance(property, 0, "2025-01-01", "2025-02-28", handler));
            Performance performance = Session.jsonGetPerformance.data;
            // TotalSavingsPercent is rounded to three places before the comparison so that a float
            // result can equal 0.2.
            Assert.Equal((792.5f, 23, 0.2f), (performance.TotalSavings, performance.Retries, (float)Math.Round(performance.TotalSavingsPercent, 3)));
            Assert.Equal(659, Assert.Single(Session.jsonGetPerformance.ModeConsumption).DrivingHeatLow_W);
            // getMonthYearString uses the current year, so the expected text is built from
            // DateTime.Now.
            Assert.Equal("December, " + DateTime.Now.Year, Methods.getMonthYearString(12));
            Call(() => WeatherViewModel.refresh(property, handler));
            Assert.Equal("Clear", Assert.Single(Session.jsonGetWeatherData.data).Weather);
            Call(() => IPDevicesViewModel.refresh(property, handler));
            Assert.Equal("192.0.2.10", Assert.Single(Session.jsonGetCoordinator.data).IPAddress);
            Call(() => DevicesOfflineViewModel.refresh(property, handler));
            DeviceOffline offline = Assert.Single(Session.jsonGetDevicesOffline.data);
            Assert.Equal((3201, "Bedroom"), (offline.DeviceID, offline.Room));
            Call(() => CommanderInfoViewModel.refresh(property, handler));
            // Only the first two row names from getRowNames are compared.
            Assert.Equal(new[] { "Status: Online", "Uptime: 17 days, 20:44" }, CommanderInfoViewModel.getRowNames(Session.jsonTSEGS.data).Take(2));

            Call(() => RecentCommandsViewModel.refreshRecentCommands(2524, handler));
            // parseData returns its dictionary as element 1. The single entry holds the command's
            // status, origin, type and value lines.
            var recent = (Dictionary<string, string[]>)RecentCommandsViewModel.parseData(Session.jsonCommandQueues)[1];
            Assert.Equal(new[] { "Status: Processed", "Origin: SmartEnergy.commandWithArg", "Type: Set Point", "Value: 72" }, Assert.Single(recent.Values));
            Call(() => StatisticsViewModel.viewDevices(handler));
            // translateRoomNames rewrites the Room of device 3201 in the statistics device list.
            DeviceSelectionViewModel.translateRoomNames();
            Assert.Equal("Unknown Thermostat 001003", Session.jsonSmartEnergyDevice.data.Single(d => d.DeviceID == 3201).Room);
        }

        [Fact]
        public void TicketsAreListedOpenedNotedAndClosed()
        {
            int property = Session.propertyID;
            Call(() => TicketViewModel.getTickets(property, 2524, handler));
            Ticket seeded = Assert.Single(Session.jsonTickets.data);
            // The seeded ticket has an opener and a subscription group, each read from index 0.
            Assert.Equal(("Site Installer", "Installers"), (seeded.Opener[0].FullName, seeded.TicketSubscriptions[0].UserGroups[0].GroupName));

            Call(() => TicketViewModel.createTicket(property, 2524, 1, "Display flickers", "Seen at 9 am", 1, handler));
            Call(() => TicketViewModel.getTickets(property, 2524, handler));
            Ticket opened = Session.jsonTickets.data[0];
            // The new ticket is listed first, next to the seeded one.
            Assert.Equal(("Display flickers", 2), (opened.Summary, Session.jsonTickets.data.Length));
            Call(() => TicketViewModel.updateTicket(opened.TicketID, property, "Replaced the display", handler));
            Call(() => TicketViewModel.closeTicket(opened.TicketID, property, handler));
            Call(() => TicketViewModel.getTickets(property, 2524, handler));
            Ticket closed = Session.jsonTickets.data.Single(t => t.TicketID == opened.TicketID);
            // The note and the close each add a TicketAction after Open, in the order of the
            // calls.
            Assert.Equal(new[] { "Open", "Note", "Close" }, closed.TicketActions.Select(a => a.Action));
            Assert.Equal(("Site Installer", "Replaced the display"), (closed.Closer[0].FullName, closed.TicketActions[1].Note));
            // Closing ticket 99 fails with the server's Unknown ticket message.
            Assert.Equal("Unknown ticket 99", Call(() => TicketViewModel.closeTicket(99, property, handler), true).ErrorMsg);
        }

        [Fact]
        public void AlratiaLogInGivesTheSiteVisitsOrFails()
        {
            // The wrong password fails and leaves alratiaApiKey null. With Session.apiKey cleared,
            // the right password still lets getSiteVisits list Maple Court.
            Session.apiKey = null;
            Call(() => LoginViewModel.alratiaLogInClicked("installer", "wrong", handler), true);
            Assert.Null(Session.alratiaApiKey);
            Call(() => LoginViewModel.alratiaLogInClicked("installer", "ecosmart", handler));
            Call(() => LoginViewModel.getSiteVisits(handler));
            Assert.Equal("Maple Court", Assert.Single(Session.jsonGetAllNTSEChildrenSV.data).PropertyName);
        }
    }
}
