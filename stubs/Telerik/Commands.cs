// Stands in for Telerik's RadRichTextBox commands (Telerik.Windows.Documents.RichTextBoxCommands): they raise the box's events and change nothing else.
using System;
using Telerik.Windows.Controls;
using Telerik.Windows.Documents.Model;

namespace Telerik.Windows.Documents.RichTextBoxCommands
{
    public class RichTextBoxCommandBase
    {
        public RichTextBoxCommandBase(RadRichTextBox box) { AssociatedRichTextBox = box; }

        public RadRichTextBox AssociatedRichTextBox { get; }

        public void Execute(object parameter = null)
        {
            if (!AssociatedRichTextBox.RaiseExecuting(this, parameter)) return;
            // Most commands do nothing at this step in this stub, unlike Telerik, where Copy,
            // Paste, Delete, InsertText and the others act on the document or the clipboard; only
            // NewDocumentCommand overrides it.
            ExecuteOverride(parameter);
            AssociatedRichTextBox.RaiseExecuted(this);
        }

        protected virtual void ExecuteOverride(object parameter) { }
    }

    public class CopyCommand : RichTextBoxCommandBase { public CopyCommand(RadRichTextBox box) : base(box) { } }
    public class PasteCommand : RichTextBoxCommandBase { public PasteCommand(RadRichTextBox box) : base(box) { } }
    public class DeleteCommand : RichTextBoxCommandBase { public DeleteCommand(RadRichTextBox box) : base(box) { } }
    public class InsertTextCommand : RichTextBoxCommandBase { public InsertTextCommand(RadRichTextBox box) : base(box) { } }
    public class InsertPictureCommand : RichTextBoxCommandBase { public InsertPictureCommand(RadRichTextBox box) : base(box) { } }
    public class InsertCommentCommand : RichTextBoxCommandBase { public InsertCommentCommand(RadRichTextBox box) : base(box) { } }
    public class DeleteCommentCommand : RichTextBoxCommandBase { public DeleteCommentCommand(RadRichTextBox box) : base(box) { } }
    public class UpdateFieldCommand : RichTextBoxCommandBase { public UpdateFieldCommand(RadRichTextBox box) : base(box) { } }
    public class ToggleFormattingSymbolsCommand : RichTextBoxCommandBase { public ToggleFormattingSymbolsCommand(RadRichTextBox box) : base(box) { } }
    public class ShowFindReplaceDialogCommand : RichTextBoxCommandBase { public ShowFindReplaceDialogCommand(RadRichTextBox box) : base(box) { } }
    public class ShowInsertTableOfContentsDialogCommand : RichTextBoxCommandBase { public ShowInsertTableOfContentsDialogCommand(RadRichTextBox box) : base(box) { } }
    public class IncrementParagraphLeftIndentCommand : RichTextBoxCommandBase { public IncrementParagraphLeftIndentCommand(RadRichTextBox box) : base(box) { } }
    public class DecrementParagraphLeftIndentCommand : RichTextBoxCommandBase { public DecrementParagraphLeftIndentCommand(RadRichTextBox box) : base(box) { } }

    public class NewDocumentCommand : RichTextBoxCommandBase
    {
        public NewDocumentCommand(RadRichTextBox box) : base(box) { }

        protected override void ExecuteOverride(object parameter) => AssociatedRichTextBox.Document = new RadDocument();
    }

    public class CommandExecutingEventArgs : EventArgs
    {
        public RichTextBoxCommandBase Command { get; set; }
        public object CommandParameter { get; set; }
        public bool Cancel { get; set; }
    }

    public class CommandExecutedEventArgs : EventArgs
    {
        public RichTextBoxCommandBase Command { get; set; }
    }

    /// <summary>The commands the code runs through RadRichTextBox.Commands.</summary>
    public class CommandsCollection
    {
        public CommandsCollection(RadRichTextBox box)
        {
            // Most of these are bare base commands that run no action here, whereas Telerik gives
            // each its own command that acts on the document.
            ChangeListStyleCommand = new RichTextBoxCommandBase(box);
            ChangeParagraphFlowDirectionCommand = new RichTextBoxCommandBase(box);
            EditFooterCommand = new RichTextBoxCommandBase(box);
            EditHeaderCommand = new RichTextBoxCommandBase(box);
            InsertLineBreakCommand = new RichTextBoxCommandBase(box);
            InsertPageFieldCommand = new RichTextBoxCommandBase(box);
            NewDocumentCommand = new NewDocumentCommand(box);
            ShowInsertTableOfContentsDialogCommand = new ShowInsertTableOfContentsDialogCommand(box);
            ShowManageStylesDialogCommand = new RichTextBoxCommandBase(box);
            ToggleBulletsCommand = new RichTextBoxCommandBase(box);
            ToggleFormattingSymbolsCommand = new ToggleFormattingSymbolsCommand(box);
            ToggleNumberedCommand = new RichTextBoxCommandBase(box);
        }

        public RichTextBoxCommandBase ChangeListStyleCommand { get; }
        public RichTextBoxCommandBase ChangeParagraphFlowDirectionCommand { get; }
        public RichTextBoxCommandBase EditFooterCommand { get; }
        public RichTextBoxCommandBase EditHeaderCommand { get; }
        public RichTextBoxCommandBase InsertLineBreakCommand { get; }
        public RichTextBoxCommandBase InsertPageFieldCommand { get; }
        public NewDocumentCommand NewDocumentCommand { get; }
        public ShowInsertTableOfContentsDialogCommand ShowInsertTableOfContentsDialogCommand { get; }
        public RichTextBoxCommandBase ShowManageStylesDialogCommand { get; }
        public RichTextBoxCommandBase ToggleBulletsCommand { get; }
        public ToggleFormattingSymbolsCommand ToggleFormattingSymbolsCommand { get; }
        public RichTextBoxCommandBase ToggleNumberedCommand { get; }
    }
}
