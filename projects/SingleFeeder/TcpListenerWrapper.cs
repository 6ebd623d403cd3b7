using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SingleFeeder
{
    /// <summary>
    /// Serves one connection of the FrameMaker plug-in on the local port: each request is one
    /// "Envelope" document (UTF-8), answered by one "Envelope" document made by CommandIO. When the
    /// connection ends, Listen returns; the main window then starts a new listener.
    /// </summary>
    class TcpListenerWrapper
    {
        #region Fields

        private const string EnvelopeEnd = "</Envelope>";

        private CommandIO commandIO;
        private int port;
        private TcpListener listener;
        private TcpClient client;
        private volatile bool goodbye = false;
        private volatile bool quitting = false;
        private string pending = string.Empty;

        private AutoResetEvent responseReady = new AutoResetEvent(false);
        private SingleFeederResponse response;

        #endregion

        #region Properties and events

        public bool Connected
        {
            get
            {
                TcpClient current = client;
                return current != null && current.Connected;
            }
        }

        public event EventHandler<TcpListenerEventArgs> StateChanged;

        #endregion

        public TcpListenerWrapper(CommandIO commandIO, int port)
        {
            this.commandIO = commandIO;
            this.port = port;
            commandIO.RequestProcessed += commandIO_RequestProcessed;
        }

        #region Listen

        /// <summary>
        /// Blocks until the connection ends (runs on its own thread).
        /// </summary>
        public void Listen()
        {
            try
            {
                // FrameMaker runs on this machine: only the loopback address is served
                listener = new TcpListener(IPAddress.Loopback, port);
                listener.Start();
                FireStateChanged(TcpListenerEventArgs.State.Listening);
                client = listener.AcceptTcpClient();
                // one plug-in at a time
                listener.Stop();
                FireStateChanged(TcpListenerEventArgs.State.Connected);
                NetworkStream stream = client.GetStream();
                string xml;
                while (!goodbye && (xml = ReadEnvelope(stream)) != null)
                {
                    FireStateChanged(TcpListenerEventArgs.State.Action);
                    SingleFeederResponse answer = ProcessEnvelope(xml);
                    byte[] data = Encoding.UTF8.GetBytes(answer.ToXml());
                    stream.Write(data, 0, data.Length);
                    if (answer is SingleFeederGoodbyeResponse)
                        goodbye = true;
                    else
                        FireStateChanged(TcpListenerEventArgs.State.Connected);
                }
            }
            catch (Exception ex)
            {
                // closing the sockets in Quit ends a waiting Accept or Read with an exception
                if (!quitting)
                    SimpleHelper.LogExceptionAndMethod(ex);
            }
            finally
            {
                Close();
                FireStateChanged(goodbye ? TcpListenerEventArgs.State.DisconnectedGoodbye : TcpListenerEventArgs.State.Disconnected);
            }
        }

        /// <summary>
        /// Ends the connection; with goodbye the listener reports DisconnectedGoodbye (the program
        /// ends), else Disconnected (the listener is started again).
        /// </summary>
        public void Quit(bool goodbye)
        {
            this.goodbye = goodbye;
            quitting = true;
            Close();
        }

        private void Close()
        {
            if (listener != null)
                listener.Stop();
            if (client != null)
                client.Close();
        }

        #endregion

        #region Requests

        private SingleFeederResponse ProcessEnvelope(string xml)
        {
            SingleFeederRequest request;
            try
            {
                request = SingleFeederIOCommand.FromXml(xml, false) as SingleFeederRequest;
            }
            catch (Exception ex)
            {
                SimpleHelper.LogExceptionAndMethod(ex);
                return new SingleFeederRejectedResponse(SingleFeederRejectedResponse.RejectionCause.InvalidRequest);
            }
            if (request == null)
                return new SingleFeederRejectedResponse(SingleFeederRejectedResponse.RejectionCause.UnknownRequest);
            commandIO.AsyncProcessRequest(request);
            responseReady.WaitOne();
            return response;
        }

        private void commandIO_RequestProcessed(object sender, RequestProcessedArgs e)
        {
            response = e.Response;
            responseReady.Set();
        }

        /// <summary>
        /// Reads up to the end of the next "Envelope" document; null when the connection ended.
        /// </summary>
        private string ReadEnvelope(NetworkStream stream)
        {
            byte[] buffer = new byte[4096];
            char[] chars = new char[Encoding.UTF8.GetMaxCharCount(buffer.Length)];
            Decoder decoder = Encoding.UTF8.GetDecoder();
            int end;
            while ((end = pending.IndexOf(EnvelopeEnd, StringComparison.Ordinal)) < 0)
            {
                int read = stream.Read(buffer, 0, buffer.Length);
                if (read <= 0)
                    return null;
                pending += new string(chars, 0, decoder.GetChars(buffer, 0, read, chars, 0));
            }
            end += EnvelopeEnd.Length;
            string xml = pending.Substring(0, end).Trim();
            pending = pending.Substring(end);
            return xml;
        }

        private void FireStateChanged(TcpListenerEventArgs.State state)
        {
            EventHandler<TcpListenerEventArgs> handler = StateChanged;
            if (handler != null)
                handler(this, new TcpListenerEventArgs(state));
        }

        #endregion
    }
}
