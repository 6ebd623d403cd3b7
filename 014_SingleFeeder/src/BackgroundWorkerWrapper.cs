// Stands in for the missing BackgroundWorkerWrapper: a BackgroundWorker (or none) that the long
// jobs report their progress through (here the members the MIF import and export use).
using System.ComponentModel;

namespace SingleFeeder
{
    public class BackgroundWorkerWrapper
    {
        #region Empty

        /// <summary>A wrapper without a worker: its reports go nowhere.</summary>
        public static BackgroundWorkerWrapper Empty
        {
            get { return new BackgroundWorkerWrapper(); }
        }

        #endregion

        #region BackgroundWorker

        public BackgroundWorker BackgroundWorker { get; set; }

        /// <summary>The UI dispatcher that the job shows its dialogs on.</summary>
        public System.Windows.Threading.Dispatcher ParentDispatcher { get; set; }

        #endregion

        #region Progress

        /// <summary>Number of steps of the current operation; InitProgress starts counting them.</summary>
        public int CurrentNumberOfRuns { get; set; }

        private int currentRun;

        public void InitProgress()
        {
            currentRun = 0;
        }

        /// <summary>
        /// Counts one step (or starts counting the next operation) and reports the percent done,
        /// if the worker reports progress.
        /// </summary>
        public void ReportProgress(bool nextOperation, bool isIntermediate = false)
        {
            currentRun = nextOperation ? 0 : currentRun + 1;
            if (BackgroundWorker != null && BackgroundWorker.WorkerReportsProgress && CurrentNumberOfRuns > 0)
            {
                BackgroundWorker.ReportProgress(System.Math.Min(100, currentRun * 100 / CurrentNumberOfRuns), isIntermediate);
            }
        }

        #endregion
    }
}
