using ZalvaDor;

namespace EcoManageLibs.Backend
{
    public abstract class BaseConnectionHandler : ConnectionHandler
    {
        public string ErrorMessage
        {
            get { return ""; }
            set { }
        }

        //Override Methods
        public abstract void continueConnectionHandling(Connection connection);

        /// <summary>
        /// Forwards the same connection to the subclass's continueConnectionHandling.
        /// </summary>
        public void handleConnectionFinished(Connection connection)
        {
            continueConnectionHandling(connection);
        }

        public void showLoading()
        {
        }

        public void stopLoading()
        {
            // Room data is refetched only while the welcome view is not active; Initializer's
            // verification looper and room handler must already be set.
            if(!Initializer.uiverificationLooper.welcomeViewIsActive()){
                Initializer.roomHandler.getRoomData();
            }
        }
    }
}
