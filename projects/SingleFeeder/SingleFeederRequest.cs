namespace SingleFeeder
{
    /// <summary>
    /// A message from the FrameMaker plug-in. ClientId is the id handed out by the second Hello;
    /// every request after the login carries it.
    /// </summary>
    public abstract class SingleFeederRequest : SingleFeederIOCommand
    {
        public string ClientId { get; set; }

        protected SingleFeederRequest()
        {
        }

        protected SingleFeederRequest(SingleFeederIOType type, string clientId)
            : base(type)
        {
            ClientId = clientId;
        }
    }
}
