using System;
using System.Collections.Concurrent;
using System.Net.Http;
using System.Threading.Tasks;
using Server;
using Xunit;
using ZalvaDor;
using ZalvaDor.JSONObjects;
using ZalvaDor.MobileRoomViewModels;
using ZalvaDor.ViewModels;

namespace EcoManage.Tests
{
    // ZalvaDor's own calls against the cloud API stand-in, started in-process.
    [Collection("App")]
    public class ZalvaDorTests : IDisposable
    {
        // Records each finished connection.
        internal class Handler : ConnectionHandler
        {
            readonly BlockingCollection<Connection> finished = new BlockingCollection<Connection>();
            public string ErrorMessage { get; set; }
            public void handleConnectionFinished(Connection connection) { finished.Add(connection); }
            public void showLoading() { }
            public void stopLoading() { }

            public Connection Next()
            {
                Assert.True(finished.TryTake(out Connection connection, 10000), "no reply");
                return connection;
            }
        }

        readonly CloudServer server = new CloudServer();
        readonly Handler handler = new Handler();

        public ZalvaDorTests()
        {
            server.Start();
            Environment.SetEnvironmentVariable("ECOMANAGE_API_URL", server.Url);
        }

        public void Dispose()
        {
            server.Dispose();
        }

        [Fact]
        public async Task PairingWithATokenThenVerifyingGivesThatTokensRooms()
        {
            MobileRoomViewModel.createKeyWithToken("b7e20d94c13f5a08", "phone", "ann@example.com", "Ann", "Android", handler);
            Assert.Equal(102, ((CreateWithToken)handler.Next().JSON).RoomID);
            MobileRoomViewModel.checkVerification("phone", handler);
            Assert.False(((CheckVerification)handler.Next().JSON).success);

            (await new HttpClient().GetAsync(server.VerificationLink("ann@example.com"))).EnsureSuccessStatusCode();
            MobileRoomViewModel.checkVerification("phone", handler);
            Assert.True(((CheckVerification)handler.Next().JSON).success);
            MobileRoomViewModel.getRoomsForKey("phone", handler);
            RoomForKey room = Assert.Single(((RoomForKeys)handler.Next().JSON).data);
            Assert.Equal((15395, 102, "Bedroom"), (room.SESInfoID, room.RoomID, room.RoomName));
        }

        [Fact]
        public void AnUnknownTokenFailsAsUnauthorized()
        {
            MobileRoomViewModel.createKeyWithToken("0123456789abcdef", "phone", handler);
            Connection connection = handler.Next();
            Assert.True(connection.DidFail);
            Assert.Equal("Unauthorized", connection.ErrorMsg);
        }

        [Fact]
        public void ASetpointCommandShowsInTheNextDeviceAndEMS()
        {
            MobileRoomViewModel.createKeyWithToken("3f9a1c0b7d2e4a61", "phone", handler);
            handler.Next();
            Assert.Equal(73, ThermostatViewModel.setPointUp(false, 85, 60, 72, handler, 10161, 2524, "0x0007813700027995", "phone", 15395, 101));
            Connection command = handler.Next();
            Assert.False(command.DidFail);

            Commands.commandCallback(handler, "phone", 15395, command);
            Assert.Equal("Success", Commands.parseCommandResultMessage((CommandQueues)handler.Next().JSON)[0]);
            MobileRoomViewModel.getSingleDeviceAndEMS("phone", 15395, 101, 2524, handler);
            Assert.Equal(73, Assert.Single(((AllDevices)handler.Next().JSON).data).UserSetPoint);
        }

        [Fact]
        public void LogInGivesTheInstallersPropertyOrSaysTheLoginIsWrong()
        {
            LoginViewModel.logInClicked("installer", "wrong", handler);
            handler.Next();
            LoginViewModel.receiveApiKey(handler);
            Assert.Equal("Invalid Username or Password.", handler.ErrorMessage);

            LoginViewModel.logInClicked("installer", "ecosmart", handler);
            handler.Next();
            LoginViewModel.receiveApiKey(handler);
            handler.Next();
            LoginViewModel.finishLogin();
            Assert.Equal((10161, "Maple Court"), (Session.propertyID, Session.propertyName));
        }
    }
}
