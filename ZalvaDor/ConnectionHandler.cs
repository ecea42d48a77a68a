/*
 * Callback contract passed to Connection.sendRequest for completion, error text and loading state.
 */
using System;

namespace ZalvaDor
{
    public interface ConnectionHandler
    {
        void handleConnectionFinished(Connection connection);

        String ErrorMessage { get; set; }

        void showLoading();

        void stopLoading();
    }
}
