using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace SingleFeeder
{
    /// <summary>
    /// Shows the progress of a background worker and closes when it has finished; complete is then
    /// called with the worker's result.
    /// </summary>
    class FMProgressWindow : Window
    {
        private FMWindowCentering centering;
        private ProgressBar progressBar = new ProgressBar { Minimum = 0, Maximum = 100, Height = 20, Width = 300, Margin = new Thickness(10) };
        private BackgroundWorker worker;
        private object startArgument;
        private RunWorkerCompletedEventHandler complete;

        public FMProgressWindow(FrameMakerMainWindow parent, BackgroundWorkerWrapper bgw, object startArgument, RunWorkerCompletedEventHandler complete)
        {
            centering = new FMWindowCentering(parent, this);
            Title = FMClient.ProductName;
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            Content = progressBar;
            worker = bgw.BackgroundWorker;
            worker.WorkerReportsProgress = true;
            this.startArgument = startArgument;
            this.complete = complete;
            worker.ProgressChanged += worker_ProgressChanged;
            worker.RunWorkerCompleted += worker_RunWorkerCompleted;
            Loaded += (sender, e) => worker.RunWorkerAsync(this.startArgument);
        }

        private void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            progressBar.Value = e.ProgressPercentage;
        }

        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            worker.ProgressChanged -= worker_ProgressChanged;
            worker.RunWorkerCompleted -= worker_RunWorkerCompleted;
            if (complete != null)
                complete(sender, e);
            Close();
        }
    }
}
