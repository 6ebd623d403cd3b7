using System.Windows.Controls;
using SingleFeeder;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.RichTextBoxUI;

namespace sfEditor_
{
    /// <summary>
    /// The editor's context menu: the editor's own items (edit the translation unit at the caret,
    /// show the picture last named by setImageNameAndId in the picture tree, switch the custom
    /// layers) after the items of the base builder.
    /// </summary>
    public class customMenuBuilder : ContextMenuContentBuilder
    {
        private readonly Editor editor;
        private string imageName;
        private int imageSetId;
        private bool customItemsHidden;

        public customMenuBuilder(RadRichTextBox radRichTextBox, Editor editor) : base(radRichTextBox)
        {
            this.editor = editor;
        }

        public void setImageNameAndId(string name, int pictureSetId)
        {
            this.imageName = name;
            this.imageSetId = pictureSetId;
        }

        /// <summary>
        /// A box that edits a translation unit itself (changeSentences_UC) gets no editor items.
        /// </summary>
        public void HideCustomMenuItems()
        {
            this.customItemsHidden = true;
        }

        public override ContextMenuGroupCollection Construct()
        {
            ContextMenuGroupCollection groups = base.Construct();
            if (customItemsHidden)
            {
                return groups;
            }

            ContextMenuGroup custom = new ContextMenuGroup();
            int translationSetId, posNumber;
            if (editor.GetTranslationIdAtCaret(out translationSetId, out posNumber))
            {
                MenuItem editTranslationUnit = new MenuItem { Header = SharedTextResources.UCSearchResults_ContextMenu_EditTranslationUnit };
                editTranslationUnit.Click += (sender, e) =>
                {
                    System.Windows.Window editWindow;
                    changeSentences_UC.ShowWindow(editor, editor.getSelectedShortLang(), translationSetId, out editWindow);
                };
                custom.Add(editTranslationUnit);
            }
            if (imageSetId > 0 && editor.recallFunctionSelectImageWithSetId != null)
            {
                int setId = imageSetId;
                MenuItem selectImage = new MenuItem { Header = imageName };
                selectImage.Click += (sender, e) => editor.recallFunctionSelectImageWithSetId(setId);
                custom.Add(selectImage);
            }
            MenuItem customLayers = new MenuItem { Header = editor.CustomLayersToggleText };
            customLayers.Click += (sender, e) => editor.ToggleCustomLayers();
            custom.Add(customLayers);

            groups.Add(custom);
            return groups;
        }
    }
}
