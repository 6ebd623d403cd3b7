/*
 * Handles one client session of request/response messages, each on its own thread, and reports
 * each outcome through events. AsyncProcessRequest starts a thread that raises ProcessingRequest,
 * then tries the handlers in turn until one accepts the request's type, and raises
 * RequestProcessed with the resulting response. A session opens with two hello requests: the
 * first, with no ids, returns a number derived from a randomly chosen child index; the second must
 * send the matching login id and receives a new GUID as ClientId. Every later request except the
 * first hello must carry that ClientId, and a goodbye clears it so a new session can begin.
 */
using System;
using System.Linq;
using System.Threading;

namespace SingleFeeder
{
    class CommandIO
    {
        /// <summary>
        /// Picks the child index and the random offset that GenerateChildIndex combines into the
        /// number sent to the client.
        /// </summary>
        private Random childRandom = new Random();
        /// <summary>
        /// Null or empty means no session is open; it is set only by a successful login in
        /// VerifyLoginId and cleared by a goodbye.
        /// </summary>
        public string ClientId { get; private set; }
        private const int multiplier = 42;
        /// <summary>
        /// Index into SingleFeederIOCommand.children chosen by the last SendLoginId; the next login
        /// id must sit at this index, and it is reset to -1 after a successful login.
        /// </summary>
        private int childIndex;
        private EventHandler<RequestProcessedArgs> _RequestProcessed;
        private EventHandler _ProcessingRequest;
        private FMClientGUIWorker guiWorker;

        public CommandIO(FMClientGUIWorker guiWorker)
        {
            this.guiWorker = guiWorker;
        }

        public void AsyncProcessRequest(SingleFeederRequest request)
        {
            // Each call runs on a new thread, so ClientId and childIndex are read and written by
            // whichever thread handles the current request, and both events are raised on that
            // thread.
            new Thread(ProcessRequest){Name = "CommandIO.AsyncProcessRequest"}.Start(request);
        }

        private void ProcessRequest(object req)
        {
            if (_ProcessingRequest != null)
            {
                _ProcessingRequest(this, EventArgs.Empty);
            }

            // A null or non-request argument becomes null here; every handler then declines it, so
            // an UnknownRequest rejection is sent.
            SingleFeederRequest request = req as SingleFeederRequest;
            SingleFeederResponse response = null;
            
            if (TryProcessRequest(request, ref response))
                FireResponse(response);
            else
                FireResponse(new SingleFeederRejectedResponse(SingleFeederRejectedResponse.RejectionCause.UnknownRequest));
        }

        private bool TryProcessRequest(SingleFeederRequest request, ref SingleFeederResponse response)
        {
            try
            {
                // The || chain stops at the first handler that recognises the request's type and
                // returns true, so only one handler fills response; false from all of them means
                // no known type matched.
                return ProcessHelloRequest(request, ref response) ||
                    ProcessDatabaseRequest(request, ref response) ||
                    ProcessDocumentListRequest(request, ref response) ||
                    ProcessSaveAsRequest(request, ref response) ||
                    ProcessSaveMIFRequest(request, ref response) ||
                    ProcessLoadMIFRequest(request, ref response) ||
                    ProcessPictureListRequest(request, ref response) ||
                    ProcessInsertVariableRequest(request, ref response) ||
                    ProcessUpdateVariablesRequest(request, ref response) ||
                    ProcessGoodbyeRequest(request, ref response);
            }
            catch(Exception ex)
            {
                SimpleHelper.LogExceptionAndMethod(ex);
                // Any exception from a handler or the GUI worker becomes a RemoteError rejection,
                // and true keeps ProcessRequest from also reporting UnknownRequest.
                response = new SingleFeederRejectedResponse(SingleFeederRejectedResponse.RejectionCause.RemoteError);
                return true;
            }
        }

        private bool ProcessHelloRequest(SingleFeederRequest request, ref SingleFeederResponse response)
        {
            SingleFeederHelloRequest hello = request as SingleFeederHelloRequest;
            if (hello != null)
            {
                // Which ids are present selects the step: neither id starts a login, a LoginId
                // finishes one, and a ClientId alone opens a session against the database.
                if (string.IsNullOrEmpty(hello.LoginId) && string.IsNullOrEmpty(hello.ClientId))
                    response = SendLoginId();
                else if (!string.IsNullOrEmpty(hello.LoginId))
                    response = VerifyLoginId(hello.LoginId);
                else if (VerifyClientId(hello, ref response) && guiWorker.VerifyDatabaseId(hello, ref response))
                    response = new SingleFeederHelloResponse(true);
                // A hello is always answered; when a check fails, response keeps whatever the
                // failing check wrote.
                return true;
            }
            return false;
        }

        private bool ProcessDatabaseRequest(SingleFeederRequest request, ref SingleFeederResponse response)
        {
            SingleFeederDatabaseRequest dataRequest = request as SingleFeederDatabaseRequest;
            if (dataRequest != null)
            {
                // Requests from the wrong or no session get LoginFailed, and the GUI worker is
                // never reached.
                if (VerifyClientId(dataRequest, ref response))
                    guiWorker.ProcessDatabaseRequest(dataRequest, ref response);
                return true;
            }
            return false;
        }

        private bool ProcessDocumentListRequest(SingleFeederRequest request, ref SingleFeederResponse response)
        {
            SingleFeederDocumentListRequest listRequest = request as SingleFeederDocumentListRequest;
            if (listRequest != null)
            {
                if (VerifyClientId(listRequest, ref response))
                    guiWorker.ProcessDocumentListRequest(listRequest, ref response);
                return true;
            }
            return false;
        }

        private bool ProcessSaveAsRequest(SingleFeederRequest request, ref SingleFeederResponse response)
        {
            SingleFeederSaveAsRequest ssRequest = request as SingleFeederSaveAsRequest;
            if (ssRequest != null)
            {
                if (VerifyClientId(ssRequest, ref response))
                {
                    string currentPath = ssRequest.CurrentPath;
                    // In update mode the document is overwritten in place, so both a current path
                    // and a positive document id are required; a missing path is rejected before
                    // the path is rewritten.
                    if (string.IsNullOrEmpty(currentPath) && ssRequest.IsUpdate)
                    {
                        Console.WriteLine("ProcessSaveAsRequest: No value applied for currentPath. Required for Update Mode");
                        response = new SingleFeederRejectedResponse(SingleFeederRejectedResponse.RejectionCause.InvalidRequest);
                    }
                    else if(ssRequest.IsUpdate)
                    {
                        // ChangeToMIFTempPath rewrites currentPath through ref, and that rewritten
                        // path is what the response carries back; a false result rejects the
                        // request.
                        if (FMTempFileManager.ChangeToMIFTempPath(ref currentPath))
                        {
                            int documentId = ssRequest.UpdateDocumentId;
                            if (documentId > 0)
                            {
                                int typeId;
                                string nameString;
                                // Only the document name from VerifyDocument goes into the
                                // response, and an unknown id gives MissingDocument.
                                if (guiWorker.VerifyDocument(documentId, out nameString, out typeId))
                                    response = new SingleFeederSaveAsResponse(currentPath, documentId, ssRequest.Tree, nameString, true);
                                else
                                    response = new SingleFeederRejectedResponse(SingleFeederRejectedResponse.RejectionCause.MissingDocument);
                            }
                            else
                            {
                                Console.WriteLine("ProcessSaveAsRequest: No value applied for documentId. Required for Update Mode");
                                response = new SingleFeederRejectedResponse(SingleFeederRejectedResponse.RejectionCause.InvalidRequest);  
                            }
                        }
                        else
                            response = new SingleFeederRejectedResponse(SingleFeederRejectedResponse.RejectionCause.InvalidRequest);
                    }
                    else
                        guiWorker.ProcessSaveAsRequest(ssRequest, ref response);
                }
                return true;
            }
            return false;
        }

        private bool ProcessSaveMIFRequest(SingleFeederRequest request, ref SingleFeederResponse response)
        {
            SingleFeederSaveMIFRequest mifRequest = request as SingleFeederSaveMIFRequest;
            if (mifRequest != null)
            {
                if (VerifyClientId(mifRequest, ref response))
                    guiWorker.ProcessSaveMIFRequest(mifRequest, ref response);
                return true;
            }
            return false;
        }

        private bool ProcessLoadMIFRequest(SingleFeederRequest request, ref SingleFeederResponse response)
        {
            SingleFeederLoadMIFRequest pqRequest = request as SingleFeederLoadMIFRequest;
            if (pqRequest != null)
            {
                if (VerifyClientId(pqRequest, ref response))
                    guiWorker.ProcessLoadMIFRequest(pqRequest, ref response);
                return true;
            }
            return false;
        }

        private bool ProcessGoodbyeRequest(SingleFeederRequest request, ref SingleFeederResponse response)
        {
            SingleFeederGoodbyeRequest byeRequest = request as SingleFeederGoodbyeRequest;
            if (byeRequest != null)
            {
                if (VerifyClientId(byeRequest, ref response))
                {
                    // The response is built before ClientId is cleared so it still names the
                    // session being closed; once cleared, further requests with that id get
                    // LoginFailed and a new hello may log in.
                    response = new SingleFeederGoodbyeResponse(ClientId);
                    ClientId = null;
                }
                return true;
            }
            return false;
        }

        private bool ProcessPictureListRequest(SingleFeederRequest request, ref SingleFeederResponse response)
        {
            SingleFeederPictureListRequest pictureRequest = request as SingleFeederPictureListRequest;
            if (pictureRequest != null)
            {
                if (VerifyClientId(pictureRequest, ref response))
                    guiWorker.ProcessRequestSimple(pictureRequest, ref response);
                return true;
            }
            return false;
        }

        private bool ProcessInsertVariableRequest(SingleFeederRequest request, ref SingleFeederResponse response)
        {
            SingleFeederInsertVariableRequest varRequest = request as SingleFeederInsertVariableRequest;
            if (varRequest != null)
            {
                if (VerifyClientId(varRequest, ref response))
                    guiWorker.ProcessRequestSimple(varRequest, ref response);
                return true;
            }
            return false;
        }

        private bool ProcessUpdateVariablesRequest(SingleFeederRequest request, ref SingleFeederResponse response)
        {
            SingleFeederUpdateVariablesRequest varRequest = request as SingleFeederUpdateVariablesRequest;
            if (varRequest != null)
            {
                if (VerifyClientId(varRequest, ref response))
                    guiWorker.ProcessRequestSimple(varRequest, ref response);
                return true;
            }
            return false;
        }

        private void FireResponse(SingleFeederResponse response)
        {
            // With no subscriber the response is dropped silently.
            if (_RequestProcessed != null)
                _RequestProcessed(this, new RequestProcessedArgs() { Response = response });
        }

        private SingleFeederResponse SendLoginId()
        {
            // Only one session at a time: while a ClientId is held, a new login attempt is
            // answered with Busy.
            if (string.IsNullOrEmpty(ClientId))
            {
                return new SingleFeederHelloResponse(GenerateChildIndex());
            }
            else
            {
                return new SingleFeederRejectedResponse(SingleFeederRejectedResponse.RejectionCause.Busy);
            }
        }
        
        private int GenerateChildIndex()
        {
            // Encodes the chosen index as index * 42 plus a random value from 0 to 41, so the
            // client can recover it by integer division by 42. Example: index 3 with offset 10
            // gives 136, and 136 / 42 = 3. Index 0 with offset 0 would give 0, which Math.Max
            // raises to 1, still dividing back to 0.
            return Math.Max((childIndex = childRandom.Next(SingleFeederIOCommand.children.Length)) * multiplier + childRandom.Next(multiplier), 1);
        }
        
        private SingleFeederResponse VerifyLoginId(string clientLoginId)
        {
            int index;
            // The Busy check runs before the login id is examined, so an open session blocks every
            // login, correct or not.
            if (!string.IsNullOrEmpty(ClientId))
                return new SingleFeederRejectedResponse(SingleFeederRejectedResponse.RejectionCause.Busy);
            // The login id must appear in the children list at exactly the index chosen by the
            // last SendLoginId; an id that is absent gives -1, and no index ever equals -1.
            if (!string.IsNullOrEmpty(clientLoginId) &&
                (index = SingleFeederIOCommand.children.ToList().IndexOf(clientLoginId)) >= 0 &&
                index == childIndex)
            {
                // Resetting to -1 means the same login id cannot open a second session until
                // SendLoginId picks a new index.
                childIndex = -1;
                // The new GUID is stored as ClientId and also returned, so the client must send it
                // with every later request.
                return new SingleFeederHelloResponse(ClientId = Guid.NewGuid().ToString());
            }
            else
            {
                return new SingleFeederRejectedResponse(SingleFeederRejectedResponse.RejectionCause.LoginFailed);
            }
        }
        
        private bool VerifyClientId(SingleFeederRequest request, ref SingleFeederResponse response)
        {
            // ClientId is read once into a local, so the empty check and the comparison see the
            // same value even if another request thread clears it in between.
            string currentClientId = ClientId;
            if (!string.IsNullOrEmpty(currentClientId) && currentClientId == request.ClientId)
                return true;
            response = new SingleFeederRejectedResponse(SingleFeederRejectedResponse.RejectionCause.LoginFailed);
            return false;
        }

        public event EventHandler<RequestProcessedArgs> RequestProcessed
        {
            add { _RequestProcessed += value; }
            remove { _RequestProcessed -= value; }
        }

        public event EventHandler ProcessingRequest
        {
            add { _ProcessingRequest += value; }
            remove { _ProcessingRequest -= value; }
        }
    }
}
