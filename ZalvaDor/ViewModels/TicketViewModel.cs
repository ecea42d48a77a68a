/*
 * Builds and sends the ticket requests for a property: listing a device's tickets, closing a
 * ticket, adding a note to one, and opening a new one. Each method first clears the Session field
 * that holds that kind of response. It then sets a Connection flag naming the operation and calls
 * sendRequest with a response object of the expected type and the caller's handler.
 */
using ZalvaDor.JSONObjects;
using System;
using System.Net;

namespace ZalvaDor.ViewModels
{
    public class TicketViewModel
    {
        public static void getTickets(int propertyID, int deviceID, ConnectionHandler handler)
        {
            Session.jsonTickets = null;
            Connection conn = new Connection();
            conn.Flag = Connection.Flags.REFRESH;
            // The relations, fields and sort values are already percent-encoded and appended as
            // is; only the two IDs are inserted.
            String parameters = "PropertyID=" + propertyID + "&DeviceID=" + deviceID + "&relations=%5B%22Opener%22,%22Closer%22,%22TicketActions.UserInfo%22,%22TicketSubscriptions.UserGroups%22%5D"
                + "&fields=%5B%22TicketID%22,%22Severity%22,%22ScopeName%22,%22OpenerID%22,%22OpenDateTime%22,%22CloserID%22,%22CloseDateTime%22,%22Summary%22,%22TicketActions.ActionID%22,"
                + "%22TicketActions.Action%22,%22TicketActions.UserID%22,%22TicketActions.Note%22,%22TicketActions.ActionDateTime%22,%22Opener.Username%22,%22Opener.FullName%22,"
                + "%22Closer.Username%22,%22Closer.FullName%22,%22TicketSubscriptions.ID%22,%22UserInfo.Username%22,%22UserInfo.FullName%22,%22UserGroups.GroupName%22%5D"
                + "&sort=%5B%7B%22property%22:%22OpenDateTime%22,%22direction%22:%22DESC%22%7D%5D";
            conn.sendRequest("Central", "Tickets", parameters,
                Connection.RequestMethods.GET, new Tickets(), handler);
        }

        public static void closeTicket(int ticketID, int propertyID, ConnectionHandler handler)
        {
            Session.jsonSuccess = null;
            Connection conn = new Connection();
            conn.Flag = Connection.Flags.DELETE;
            String parameters = "TicketID=" + ticketID + "&PropertyID=" + propertyID;
            conn.sendRequest("Central", "Tickets/closeTicket", parameters,
                Connection.RequestMethods.POST, new SuccessOnly(), handler);
        }

        public static void updateTicket(int ticketID, int propertyID, string note, ConnectionHandler handler)
        {
            Session.jsonSuccess = null;
            Connection conn = new Connection();
            // The note is free text, so it is URL-encoded to stop characters such as & and = from
            // splitting the parameter string.
            String parameters = "TicketID=" + ticketID + "&PropertyID=" + propertyID + "&Note=" + WebUtility.UrlEncode(note);
            conn.Flag = Connection.Flags.UPDATE;
            conn.sendRequest("Central", "TicketActions", parameters,
                Connection.RequestMethods.POST, new SuccessOnly(), handler);
        }

        public static void createTicket(int propertyID, int deviceID, int severity, string title, string summary,
            int assignment, ConnectionHandler handler)
        {
            Session.jsonSuccess = null;
            Connection conn = new Connection();
            conn.Flag = Connection.Flags.CREATE;
            // The title is sent as Summary and the summary as Note. The assignment ID is wrapped
            // in brackets before encoding, so 5 is sent as %5B5%5D.
            String parameters = "PropertyID=" + propertyID + "&DeviceID=" + deviceID + "&Severity=" + severity 
                + "&Summary=" + WebUtility.UrlEncode(title) + "&Note=" + WebUtility.UrlEncode(summary) +
                "&Subscriptions=" + WebUtility.UrlEncode("[" + assignment + "]");
            conn.sendRequest("Central", "Tickets", parameters,
                Connection.RequestMethods.POST, new SuccessOnly(), handler);
        }
    }
}
