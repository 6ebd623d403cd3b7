using System;

namespace SingleFeeder
{
    /// <summary>
    /// Reported by TcpListenerWrapper on each change of its state. The main window looks up the
    /// resource text "Status_" + state for its status line.
    /// </summary>
    public class TcpListenerEventArgs : EventArgs
    {
        public enum State
        {
            /// <summary>waits for the FrameMaker plug-in</summary>
            Listening,
            /// <summary>the plug-in is connected, no request is open</summary>
            Connected,
            /// <summary>a request is being processed</summary>
            Action,
            /// <summary>the connection ended; the listener is to be started again</summary>
            Disconnected,
            /// <summary>the connection ended with Goodbye or Quit(true); the program is to end</summary>
            DisconnectedGoodbye
        }

        public State ListenerState { get; private set; }

        public TcpListenerEventArgs(State listenerState)
        {
            ListenerState = listenerState;
        }
    }
}
