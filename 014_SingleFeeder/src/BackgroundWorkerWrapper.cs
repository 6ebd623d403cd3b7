using System.ComponentModel;

namespace SingleFeeder
{
    /// <summary>
    /// Wraps the BackgroundWorker that runs a long job (the progress window of the FrameMaker
    /// client starts it and shows its progress).
    /// </summary>
    public class BackgroundWorkerWrapper
    {
        public BackgroundWorker BackgroundWorker { get; set; }
    }
}
