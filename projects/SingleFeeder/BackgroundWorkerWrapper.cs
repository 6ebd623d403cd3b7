using System;
using System.ComponentModel;
using System.Windows.Threading;

namespace SingleFeeder
{
    /// <summary>
    /// Reports the progress of a job of TotalNumberOfOperations operations with
    /// CurrentNumberOfRuns runs each through a BackgroundWorker. The worker's ProgressChanged
    /// receives -1 with the maximum (100) in UserState from InitProgress, then the percentage.
    /// Without a worker, or one that does not report progress, nothing is reported.
    /// </summary>
    public class BackgroundWorkerWrapper
    {
        #region Fields & Properties

        public const int StartProgress = -1;
        public const int MaximumProgress = 100;

        private int operation;
        private int run;
        private int lastProgress = -1;

        /// <summary>
        /// A wrapper without a worker, for jobs that run without progress.
        /// </summary>
        public static BackgroundWorkerWrapper Empty
        {
            get { return new BackgroundWorkerWrapper(); }
        }

        public BackgroundWorker BackgroundWorker { get; set; }

        /// <summary>
        /// The dispatcher of the window that started the job, for calls into its thread.
        /// </summary>
        public Dispatcher ParentDispatcher { get; set; }

        public int TotalNumberOfOperations { get; set; } = 1;

        public int CurrentNumberOfRuns { get; set; } = 1;

        /// <summary>
        /// With two bars UserState carries the percentage of the current operation.
        /// </summary>
        public bool UseTwoProgressBars { get; set; }

        #endregion

        #region Progress

        /// <summary>
        /// Starts the job at 0 and reports the maximum.
        /// </summary>
        public void InitProgress()
        {
            operation = 0;
            run = 0;
            lastProgress = 0;
            Report(StartProgress, MaximumProgress);
        }

        /// <summary>
        /// nextOperation starts the next operation, else one run of the current one is done.
        /// A report goes out when the percentage changed or forceReport is set.
        /// </summary>
        public void ReportProgress(bool nextOperation, bool forceReport = false)
        {
            if (nextOperation)
            {
                operation = Math.Min(operation + 1, Math.Max(TotalNumberOfOperations, 1));
                run = 0;
            }
            else
            {
                run++;
            }
            int runs = Math.Max(CurrentNumberOfRuns, 1);
            double runPart = Math.Min(run, runs) / (double)runs;
            int progress = (int)(MaximumProgress * Math.Min(1.0, (operation + runPart) / Math.Max(TotalNumberOfOperations, 1)));
            if (progress != lastProgress || forceReport)
            {
                lastProgress = progress;
                Report(progress, UseTwoProgressBars ? (object)(int)(MaximumProgress * runPart) : null);
            }
        }

        private void Report(int progress, object userState)
        {
            if (BackgroundWorker != null && BackgroundWorker.WorkerReportsProgress)
                BackgroundWorker.ReportProgress(progress, userState);
        }

        /// <summary>
        /// Reads a report: max is the maximum when the report starts the progress, else 0.
        /// </summary>
        public static void GetInfo(ProgressChangedEventArgs e, out int value, out int max)
        {
            if (e.ProgressPercentage == StartProgress && e.UserState is int)
            {
                max = (int)e.UserState;
                value = 0;
            }
            else
            {
                max = 0;
                value = e.ProgressPercentage;
            }
        }

        #endregion
    }
}
