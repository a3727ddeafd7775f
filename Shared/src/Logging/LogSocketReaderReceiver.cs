/*
 * Two callbacks: one takes a LogSocketReader and returns a bool.
 */
using System.Net.Sockets;

using Shared.Tracing;

namespace  Shared.Logging
{
    public interface LogSocketReaderReceiver
    {
        bool ReaderReady        ( LogSocketReader aLogSocketReader);
        void ListenerClosed     ();
    }
}
