/*
 * Runs the insert-database-image action in two phases. In the first WPF step it loads the inline
 * image for the picture set and language, then stores its original file path and satellite tag on
 * the event args and advances. Any later step ends the action.
 */
using System;
using System.Windows;

namespace SingleFeeder
{
    [WordActionAttribute(WordAction.InsertDataBaseImage)]
    class WordInsertDataBaseImageWPFAction : IWordWPFAction
    {
        public void PerformAction(WPFWordActionEventArgs actionEventArgs, WPFWordController controller, BackgroundWorkerWrapper bgwWrapper)
        {
            SFConstants.SetTestCulture();
            if (actionEventArgs.Step == SFAddInStep.FirstWPFStep)
            {
                SFImageInline InlineImage = null;
                try
                {
                    // An ArgumentException from the image constructor is rethrown as a
                    // DOCXException with the same message.
                    InlineImage = new SFImageInline(actionEventArgs.PictureSetId, actionEventArgs.Language);
                }
                catch (ArgumentException e)
                {
                    throw new DOCXException(e.Message);
                }

                actionEventArgs.ImageFileName = InlineImage.FilePathOriginal;
                actionEventArgs.PictureTag = InlineImage.GetSatelliteTag();
                actionEventArgs.NextStep();
            }
            else
            {
                actionEventArgs.Finish();
            }
        }


        public object GetDataForUC()
        {
            throw new NotImplementedException();
        }
    }
}
