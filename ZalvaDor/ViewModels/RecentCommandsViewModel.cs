/*
 * Turns a command-queue response into rows for a recent-commands list, and fetches that response.
 * parseData builds, for each command, one display row and a four-line detail array keyed by that
 * row. refreshRecentCommands requests the latest commands together with the argument and event
 * relations that parseData reads.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;
using ZalvaDor.JSONObjects;

namespace ZalvaDor.ViewModels
{
    public class RecentCommandsViewModel
    {
        /// <summary>
        /// Returns { String[] rows, Dictionary&lt;String, String[]&gt; details }. times and values
        /// each get exactly one entry per command, which keeps times[i] and values[i] aligned with
        /// json.data[i].
        /// </summary>
        public static Object[] parseData(CommandQueues json, bool isEcoGuard = false)
        {
            List<String> recentCommands = new List<String>();
            Dictionary<String, String[]> recentCommandDataSource = new Dictionary<String, String[]>();

            List<String> times = new List<String>();
            List<String> values = new List<String>();

            for (int i = 0, i_Max = json.data.Length; i < i_Max; i++)
            {
                JSONObjects.CommandQueue cq = json.data[i];
                CQArgument[] cqArguments = cq.CommandQueueArgument;
                CQEvent[] cqEvents = cq.CommandQueueEvent;
                int events_Count = (cqEvents != null) ? cqEvents.Length : 0;
                // Uses the time of the first "EnteredQueue" event; if there is none, the last pass
                // falls back to the first event's time. A zero date becomes "N/A".
                for (int j = 0; j < events_Count; j++)
                {
                    if (cqEvents[j].EventType == "EnteredQueue")
                    {
                        if (cqEvents[j].EventDateTime == "0000-00-00 00:00:00")
                        {
                            times.Add("N/A");
                        }
                        else
                        {
                            times.Add(Methods.adjustTime(cqEvents[j].EventDateTime));
                        }
                        break;
                    }
                    else
                    {
                        if (j == (events_Count - 1))
                        {
                            if (cqEvents[0].EventDateTime == "0000-00-00 00:00:00")
                            {
                                times.Add("N/A");
                            }
                            else
                            {
                                times.Add(Methods.adjustTime(cqEvents[0].EventDateTime));
                            }
                        }
                    }
                }
                // With no events the loop above added nothing, so this supplies the command's
                // single time entry.
                if (events_Count == 0)
                {
                    times.Add("N/A");
                }

                // Shows up to the first two argument values joined by ", "; arguments "1" and "0"
                // give "1, 0".
                if (cqArguments != null && cqArguments.Length > 1)
                {
                    values.Add(cqArguments[0].ArgumentValue + ", " + cqArguments[1].ArgumentValue);
                }
                else if (cqArguments != null && cqArguments.Length > 0)
                {
                    values.Add(cqArguments[0].ArgumentValue);
                }
                else
                {
                    values.Add("");
                }

                List<String> data = new List<String>();

                // Maps known argument pairs to labels: for EcoGuard the first value picks the
                // outlet and the second picks off or on; otherwise "1, 0" and "1, 1" become Switch
                // Off and Switch On. Other values pass through unchanged.
                if (isEcoGuard)
                {
                    values[i] = values[i].Replace("0, 0", "Bottom Outlet - Off").Replace("0, 1", "Bottom Outlet - On")
                    .Replace("1, 0", "Top Outlet - Off").Replace("1, 1", "Top Outlet - On");
                }
                else
                {
                    values[i] = values[i].Replace("1, 0", "Switch Off").Replace("1, 1", "Switch On");
                }


                data.Add("Status: " + cq.Disposition);
                data.Add("Origin: " + cq.CommandOrigin);
                data.Add("Type: " + cq.Command.Replace("USP", "Set Point"));
                data.Add("Value: " + values[i]);

                String row = cq.Disposition + " Sent at " + times[i];
                // Dictionary keys must be unique, so a repeated row gets trailing spaces: a second
                // "Success Sent at N/A" becomes "Success Sent at N/A ".
                while(recentCommands.Contains(row)){ row += " "; }
                recentCommands.Add(row);
                recentCommandDataSource.Add(row, data.ToArray());
            }

            return new Object[] { recentCommands.ToArray(), recentCommandDataSource };
        }
        
        public static void refreshRecentCommands(int deviceID, ConnectionHandler handler)
        {
            Session.jsonSuccess = null;
            Session.jsonCommandQueues = null;
            // Asks for this device's 20 most recent commands, sorted by CommandQueueID descending,
            // with arguments and events included; the query is already percent-encoded.
            String postData = "TargetID=" + deviceID + "&limit=20&sort=%5B%7B%22property%22:%22CommandQueueID%22,"
                + "%22direction%22:%22DESC%22%7D%5D&relations=%5B%22CommandQueueArgument%22,%22CommandQueueEvent%22%5D";
            new Connection() { Flag = Connection.Flags.REFRESH }.sendRequest(
                "SmartEnergy", "CommandQueue", postData, Connection.RequestMethods.GET, 
                new CommandQueues(), handler, null);
        }
        
        public RecentCommandsViewModel()
        {
            
        }
    }
    
}
