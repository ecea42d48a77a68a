/*
 * Sends an LCMState command for one relay with an unquoted "index,value" argument. Index 1 is the
 * top outlet or the switch, so "1,1" turns it on.
 */
namespace ZalvaDor.ViewModels
{
    public class EcoDevice : Commands
    {
        public static void switchLCMState(ConnectionHandler handler, bool isTopOutletOrSwitch, bool on)
        {
            int index = isTopOutletOrSwitch ? 1 : 0;
            int value = on ? 1 : 0;
            string data = index + "," + value;
            createCommand(handler, LCM_STATE, data, false);
        }
    }
}
