using System.IO;
using SingleFeeder;

namespace FrameMakerFilter
{
    /// <summary>
    /// The converter's progress reports and the temp files of its insets.
    /// </summary>
    public partial class MIFXmlConverter
    {
        private BackgroundWorkerWrapper bgwWrapper;

        /// <summary>
        /// bgwWrapper gets a report per percent of the MIF text read; without tempFileManager the
        /// picture files of the insets are plain temp files.
        /// </summary>
        public MIFXmlConverter(BackgroundWorkerWrapper bgwWrapper, TempFileManager tempFileManager)
            : this()
        {
            this.bgwWrapper = bgwWrapper;
            insetConverter.TempFiles = tempFileManager;
        }

        partial void OnConversionStarted()
        {
            if (bgwWrapper != null)
            {
                bgwWrapper.CurrentNumberOfRuns = 100;
                bgwWrapper.InitProgress();
            }
        }

        partial void OnProgress()
        {
            if (bgwWrapper != null)
            {
                bgwWrapper.ReportProgress(false, false);
            }
        }
    }
}

namespace SingleFeeder
{
    public partial class MIFInsetConverter
    {
        internal TempFileManager TempFiles { get; set; }

        /// <summary>
        /// The temp file manager deletes the picture files when its container is disposed.
        /// </summary>
        partial void CreateTempFile(string id, ref FileInfo file)
        {
            file = (TempFiles != null) ? TempFiles.AddFile(id) : TempFileManager.GetTempFileInfo();
        }
    }
}
