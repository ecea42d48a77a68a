namespace ZalvaDor.ViewModels
{
    public class EcoDevice : Commands
    {
        public static void switchLCMState(ConnectionHandler handler, bool isBottomOutletOrSwitch, bool on)
        {
            int index = isBottomOutletOrSwitch ? 1 : 0;
            int value = on ? 1 : 0;
            string data = index + "," + value;
            createCommand(handler, LCM_STATE, data, false);
        }
    }
}
