/*
 * Drives ZalvaDor's login view model against an in-process CloudServer, using Handler to block
 * until each connection finishes before the next step runs.
 */
using System;
using System.Collections.Concurrent;
using Server;
using Xunit;
using ZalvaDor;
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
            /// <summary>
            /// Filled by handleConnectionFinished and drained by Next, one entry per finished
            /// connection.
            /// </summary>
            readonly BlockingCollection<Connection> finished = new BlockingCollection<Connection>();
            public string ErrorMessage { get; set; }
            public void handleConnectionFinished(Connection connection) { finished.Add(connection); }
            public void showLoading() { }
            public void stopLoading() { }

            public Connection Next()
            {
                // Waits at most 10000 ms, so a missing reply fails the test with "no reply"
                // instead of hanging.
                Assert.True(finished.TryTake(out Connection connection, 10000), "no reply");
                return connection;
            }
        }

        readonly CloudServer server = new CloudServer();
        readonly Handler handler = new Handler();

        public ZalvaDorTests()
        {
            server.Start();
            // Set after Start so it carries the running server's Url.
            Environment.SetEnvironmentVariable("ECOMANAGE_API_URL", server.Url);
        }

        public void Dispose()
        {
            // Each test instance gets its own server, which is disposed here.
            server.Dispose();
        }

        [Fact]
        public void LogInGivesTheInstallersPropertyOrSaysTheLoginIsWrong()
        {
            LoginViewModel.logInClicked("installer", "wrong", handler);
            handler.Next();
            // Called only once the login reply has been taken.
            LoginViewModel.receiveApiKey(handler);
            Assert.Equal("Invalid Username or Password.", handler.ErrorMessage);

            LoginViewModel.logInClicked("installer", "ecosmart", handler);
            handler.Next();
            LoginViewModel.receiveApiKey(handler);
            // The correct login finishes a second connection, which is awaited before finishLogin
            // fills Session.
            handler.Next();
            LoginViewModel.finishLogin();
            Assert.Equal((10161, "Maple Court"), (Session.propertyID, Session.propertyName));
        }
    }
}
