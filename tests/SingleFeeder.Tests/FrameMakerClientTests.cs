using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace SingleFeeder.Tests
{
    public class FrameMakerClientTests
    {
        [Fact]
        public void HelloHandsOutALoginIdThenAClientIdForItsLoginWordAndRefusesAnUnknownWord()
        {
            // The login steps stay in CommandIO; they do not reach the worker behind the window.
            var commandIO = new CommandIO(null);
            int port = FreePort();
            var listener = new TcpListenerWrapper(commandIO, port);
            var states = new List<TcpListenerEventArgs.State>();
            var listening = new ManualResetEvent(false);
            listener.StateChanged += (sender, e) => { lock (states) states.Add(e.ListenerState); if (e.ListenerState == TcpListenerEventArgs.State.Listening) listening.Set(); };
            var thread = new Thread(listener.Listen) { IsBackground = true };
            thread.Start();
            Assert.True(listening.WaitOne(5000));

            using (var client = new TcpClient())
            {
                client.Connect(IPAddress.Loopback, port);
                NetworkStream stream = client.GetStream();

                var first = Assert.IsType<SingleFeederHelloResponse>(Send(stream, new SingleFeederHelloRequest(null, null, null)));
                Assert.True(first.LoginId >= 1);

                var unknown = Assert.IsType<SingleFeederRejectedResponse>(Send(stream, new SingleFeederHelloRequest(null, "nobody", null)));
                Assert.Equal(SingleFeederRejectedResponse.RejectionCause.LoginFailed, unknown.Cause);

                string loginWord = SingleFeederIOCommand.children[first.LoginId / 42];
                var second = Assert.IsType<SingleFeederHelloResponse>(Send(stream, new SingleFeederHelloRequest(null, loginWord, null)));
                Assert.False(string.IsNullOrEmpty(second.ClientId));
                Assert.Equal(commandIO.ClientId, second.ClientId);

                var bye = Assert.IsType<SingleFeederGoodbyeResponse>(Send(stream, new SingleFeederGoodbyeRequest(second.ClientId)));
                Assert.Equal(second.ClientId, bye.ClientId);
            }
            Assert.True(thread.Join(5000));
            Assert.Equal(TcpListenerEventArgs.State.DisconnectedGoodbye, states[states.Count - 1]);
        }

        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// Sends the request as the plug-in does and reads the one "Envelope" that answers it.
        /// </summary>
        private static SingleFeederIOCommand Send(NetworkStream stream, SingleFeederRequest request)
        {
            byte[] data = Encoding.UTF8.GetBytes(request.ToXml());
            stream.Write(data, 0, data.Length);
            var answer = new StringBuilder();
            var buffer = new byte[4096];
            while (!answer.ToString().Contains("</Envelope>"))
            {
                int read = stream.Read(buffer, 0, buffer.Length);
                Assert.True(read > 0);
                answer.Append(Encoding.UTF8.GetString(buffer, 0, read));
            }
            return SingleFeederIOCommand.FromXml(answer.ToString(), true);
        }
    }
}
