/*
 * Contract for a message endpoint: messages go in by push and come out by pull with a timeout,
 * singly or in batches, and each call names the connector making the request.
 */
using System;

namespace Shared.DataStructures
{
    public interface IConnector
    {
        Type getInputMessageType();

        void pushMessage( Object message, Shared.DataStructures.IConnector requestingSource);
        void pushMessages( Object[] messages, Shared.DataStructures.IConnector requestingSource);

        int getWaitingMessagesCount( Shared.DataStructures.IConnector requestingSource);

        Type getOutputMessageType();

        Object pullMessage( TimeSpan timeout, Shared.DataStructures.IConnector requestingSink);
        Object[] pullMessages( int count, TimeSpan timeout, Shared.DataStructures.IConnector requestingSink);


        int getAvailableMessagesCount( Shared.DataStructures.IConnector requestingSink);
    }
}
