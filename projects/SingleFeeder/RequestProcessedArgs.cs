using System;

namespace SingleFeeder
{
    /// <summary>
    /// Carries the response that CommandIO made for a request.
    /// </summary>
    public class RequestProcessedArgs : EventArgs
    {
        public SingleFeederResponse Response { get; set; }
    }
}
