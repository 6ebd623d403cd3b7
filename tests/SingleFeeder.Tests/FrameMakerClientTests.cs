/*
 * Drives the FrameMaker plug-in protocol end to end over a loopback socket. Connected starts a
 * TcpListenerWrapper around a CommandIO on a background thread and waits for its Listening state
 * before it hands the test a client stream. Send writes one request as XML and reads until a
 * closing Envelope tag, then parses that one answer. LoggedIn adds the two-step hello handshake
 * and a database request on top of Connected, so each database test supplies only the requests
 * between login and goodbye. The listener thread is expected to end within five seconds after the
 * client closes.
 */
using System;
using System.Collections.Generic;
using System.IO;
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
            // Filled on the listener thread by the StateChanged handler in Connected, under a
            // lock, and read only after Connected has joined that thread.
            var states = new List<TcpListenerEventArgs.State>();
            Connected(commandIO, states, stream =>
            {
                // A hello with no login word, client id or database id is the first step: the
                // answer carries a LoginId of at least 1, which selects the word for the second
                // step.
                var first = Assert.IsType<SingleFeederHelloResponse>(Send(stream, new SingleFeederHelloRequest(null, null, null)));
                Assert.True(first.LoginId >= 1);

                // A hello with the wrong word is refused with LoginFailed, and the connection
                // stays usable: the next Send goes over the same stream.
                var unknown = Assert.IsType<SingleFeederRejectedResponse>(Send(stream, new SingleFeederHelloRequest(null, "nobody", null)));
                Assert.Equal(SingleFeederRejectedResponse.RejectionCause.LoginFailed, unknown.Cause);

                // The expected word is looked up in SingleFeederIOCommand.children at index
                // LoginId / 42, using integer division, the same lookup LoggedIn performs; a
                // LoginId of 85, for example, would pick index 2.
                string loginWord = SingleFeederIOCommand.children[first.LoginId / 42];
                var second = Assert.IsType<SingleFeederHelloResponse>(Send(stream, new SingleFeederHelloRequest(null, loginWord, null)));
                Assert.False(string.IsNullOrEmpty(second.ClientId));
                // The client id handed out is the one CommandIO keeps, and every later request
                // must repeat it.
                Assert.Equal(commandIO.ClientId, second.ClientId);

                // Goodbye echoes the client id; after it, the last recorded listener state is
                // expected to be DisconnectedGoodbye.
                var bye = Assert.IsType<SingleFeederGoodbyeResponse>(Send(stream, new SingleFeederGoodbyeRequest(second.ClientId)));
                Assert.Equal(second.ClientId, bye.ClientId);
            });
            Assert.Equal(TcpListenerEventArgs.State.DisconnectedGoodbye, states[states.Count - 1]);
        }

        [Fact]
        public void LoadMIFWithoutAStoredFrameMakerDocumentOrClientIdIsRejected()
        {
            using (var t = new TestDatabase("sf_test_loadmif_missing"))
            {
                int doc;
                // Store returns an id kept as fm and gives doc through its out parameter; both are
                // used below as ids that exist.
                int fm = MIFDatabaseTests.Store(t.Db, out doc);
                // A second document with no FrameMaker content stored for it, for the
                // MissingDocument cases.
                int other = t.Db.CreateDocument("Entwurf", 1, 1, DocumentTree.Document, BookSaveState.Saved);
                LoggedIn((stream, clientId) =>
                {
                    // The client is valid, but the request names a document with FrameMaker id 0,
                    // so it is refused as MissingDocument.
                    var noMif = Assert.IsType<SingleFeederRejectedResponse>(Send(stream, new SingleFeederLoadMIFRequest(clientId, other, DocumentTree.Document, 0, "de", null, Path.GetTempPath())));
                    Assert.Equal(SingleFeederRejectedResponse.RejectionCause.MissingDocument, noMif.Cause);
                    // other + 1 is expected to name no document, since other is the newest one
                    // here; a real FrameMaker id does not change the cause.
                    var noDocument = Assert.IsType<SingleFeederRejectedResponse>(Send(stream, new SingleFeederLoadMIFRequest(clientId, other + 1, DocumentTree.Document, fm, "de", null, Path.GetTempPath())));
                    Assert.Equal(SingleFeederRejectedResponse.RejectionCause.MissingDocument, noDocument.Cause);
                    // Appending a character makes the client id unknown, and this gives
                    // LoginFailed even for the stored document doc.
                    var stranger = Assert.IsType<SingleFeederRejectedResponse>(Send(stream, new SingleFeederLoadMIFRequest(clientId + "x", doc, DocumentTree.Document, 0, "de", null, Path.GetTempPath())));
                    Assert.Equal(SingleFeederRejectedResponse.RejectionCause.LoginFailed, stranger.Cause);
                });
            }
        }

        [Fact]
        public void TheDatabaseResponseNamesTheDatabaseAndAHelloNamingAnotherIsRefused()
        {
            using (var t = new TestDatabase("sf_test_dbchanged"))
            {
                LoggedIn((stream, clientId) =>
                {
                    // The database id in the answer must equal id_database read straight from
                    // tbl_database_settings in the test database.
                    var database = Assert.IsType<SingleFeederDatabaseResponse>(Send(stream, new SingleFeederDatabaseRequest(clientId)));
                    Assert.Equal(((IDatabaseConnector)t.Db).ExecuteScalar("SELECT id_database FROM tbl_database_settings"), database.DatabaseId);
                    // A hello that repeats the client id but names a fresh random GUID as its
                    // database is refused with DatabaseChanged.
                    var changed = Assert.IsType<SingleFeederRejectedResponse>(Send(stream, new SingleFeederHelloRequest(clientId, null, Guid.NewGuid().ToString())));
                    Assert.Equal(SingleFeederRejectedResponse.RejectionCause.DatabaseChanged, changed.Cause);
                });
            }
        }

        [Fact]
        public void TheWorkerHandsTheDatabaseOnToTheMIFCode()
        {
            using (var t = new TestDatabase("sf_test_mifdelegates"))
            {
                int doc;
                int fm = MIFDatabaseTests.Store(t.Db, out doc);
                // All nine delegates are set to null first, so the load below can only reach the
                // database if constructing the worker installs them again.
                MIFContainerBase.SetDatabaseDelegates(null, null, null, null, null, null, null, null, null);
                new FMClientGUIWorker(null);
                // The stored MIF must be read back with its text intact, non-ASCII characters
                // included.
                Assert.Contains("<String `Grüß '>", new MIFDatabaseTests.StoredMIF().Load(fm));
            }
        }

        /// <summary>
        /// Joins CommandIO and the worker as the window does, without the window (its dialogs are
        /// not reached), logs in as the plug-in does, checks the database and runs the requests.
        /// </summary>
        private static void LoggedIn(Action<NetworkStream, string> requests)
        {
            // The CommandIO gets a real worker here, unlike in the handshake test, because these
            // requests need the database; the list of states is not looked at.
            Connected(new CommandIO(new FMClientGUIWorker(null)), new List<TcpListenerEventArgs.State>(), stream =>
            {
                var first = Assert.IsType<SingleFeederHelloResponse>(Send(stream, new SingleFeederHelloRequest(null, null, null)));
                string loginWord = SingleFeederIOCommand.children[first.LoginId / 42];
                string clientId = Assert.IsType<SingleFeederHelloResponse>(Send(stream, new SingleFeederHelloRequest(null, loginWord, null))).ClientId;
                // The database request must succeed before the caller's own requests run.
                Assert.IsType<SingleFeederDatabaseResponse>(Send(stream, new SingleFeederDatabaseRequest(clientId)));
                requests(stream, clientId);
                // The answer to goodbye is read but not checked; it ends the conversation so that
                // Connected's five-second join on the listener thread can succeed.
                Send(stream, new SingleFeederGoodbyeRequest(clientId));
            });
        }

        /// <summary>
        /// Listens on a free loopback port as the window does, talks to it as the plug-in does
        /// and waits until the listener has ended; the states it went through are collected.
        /// </summary>
        private static void Connected(CommandIO commandIO, List<TcpListenerEventArgs.State> states, Action<NetworkStream> talk)
        {
            int port = FreePort();
            var listener = new TcpListenerWrapper(commandIO, port);
            var listening = new ManualResetEvent(false);
            // The handler runs on the listener thread, hence the lock on states. Setting the event
            // at Listening releases the wait below, so the client never connects before the socket
            // is open.
            listener.StateChanged += (sender, e) => { lock (states) states.Add(e.ListenerState); if (e.ListenerState == TcpListenerEventArgs.State.Listening) listening.Set(); };
            var thread = new Thread(listener.Listen) { IsBackground = true };
            thread.Start();
            // The test fails if the listener does not reach Listening within five seconds.
            Assert.True(listening.WaitOne(5000));
            using (var client = new TcpClient())
            {
                client.Connect(IPAddress.Loopback, port);
                talk(client.GetStream());
            }
            // After the client is disposed, the listener thread must finish within five seconds;
            // only then are all of its states recorded.
            Assert.True(thread.Join(5000));
        }

        private static int FreePort()
        {
            // Port 0 lets the operating system choose an unused loopback port. The port is read
            // from the endpoint and released at once so the listener can bind it.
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
            // The request goes out as UTF-8 XML with no length prefix; the reply is framed only by
            // its closing Envelope tag.
            byte[] data = Encoding.UTF8.GetBytes(request.ToXml());
            stream.Write(data, 0, data.Length);
            var answer = new StringBuilder();
            var buffer = new byte[4096];
            // Reading continues until the text gathered so far holds the closing tag, so a reply
            // that arrives over several reads is joined before it is parsed.
            while (!answer.ToString().Contains("</Envelope>"))
            {
                int read = stream.Read(buffer, 0, buffer.Length);
                // A read of zero bytes means the server closed the stream before the answer was
                // complete; this fails the test instead of looping forever.
                Assert.True(read > 0);
                answer.Append(Encoding.UTF8.GetString(buffer, 0, read));
            }
            // FromXml builds the concrete response type, which the callers check with
            // Assert.IsType.
            return SingleFeederIOCommand.FromXml(answer.ToString(), true);
        }
    }
}
