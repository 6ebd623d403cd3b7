namespace SingleFeeder
{
    /// <summary>
    /// The client's answer to a request.
    /// </summary>
    public abstract class SingleFeederResponse : SingleFeederIOCommand
    {
        protected SingleFeederResponse()
        {
        }

        protected SingleFeederResponse(SingleFeederIOType type)
            : base(type)
        {
        }
    }
}
