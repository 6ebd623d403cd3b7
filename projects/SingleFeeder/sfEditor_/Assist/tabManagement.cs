/*
 * Manages the document tabs of a RadTabControl, where each tab's Tag holds its tabObject and its
 * header is a horizontal StackPanel holding a status icon, a name TextBlock and a red close
 * button, in that order. addTab first removes an untouched new-document tab, then builds the
 * header through setTabInformation, adds and selects the tab and enables the ribbon. A single
 * DocumentRuler is moved between tabs: addContent detaches it from its current tab through
 * unloadContent before assigning it. toSaved and tounSaved swap the header icon, and close-button
 * clicks are passed to the editor with the button as sender.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.RichTextBoxUI;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace sfEditor_.Assist
{
    class tabManagement
    {
        Editor editor;
        public tabManagement(Editor editor)
        {
            this.editor = editor;
            setImages();
        }

        /// <summary>
        /// Icon cache keyed "saved" and "unsaved"; filled once by the constructor, since a second
        /// Add of the same key would throw.
        /// </summary>
        Dictionary<string, ImageSource> typeIcons = new Dictionary<string, ImageSource>();
        private void setImages()
        {
            typeIcons.Add("saved", new BitmapImage(new Uri("pack://application:,,,/sfEditor_;Component/Images/document_saved.png")));
            typeIcons.Add("unsaved", new BitmapImage(new Uri("pack://application:,,,/sfEditor_;Component/Images/document_unsaved.png")));
        }

        public void addContent(RadTabItem item, DocumentRuler editor_documentRuler)
        {
            // A WPF element can have only one logical parent, so the ruler must leave its old tab
            // before it becomes this tab's content, or the assignment throws.
            unloadContent(editor_documentRuler);
            item.Content = editor_documentRuler;
        }
        public void addTab(RadTabControl tC, tabObject to)
        {
            CloseUnchangedNewTab(tC);
            RadTabItem tab = new RadTabItem();
            setTabInformation(to, tab);
            // Items.Add returns the new tab's index, so the tab is selected as soon as it is
            // added.
            tC.SelectedIndex = tC.Items.Add(tab);
            editor.RibbonSetEnabled(true);
        }
        public void unloadContent(DocumentRuler editor_documentRuler)
        {
            // Emptying the owning tab's Content is what frees the ruler; any parent is taken to be
            // a RadTabItem.
            if (editor_documentRuler.Parent != null)
            {
                ((editor_documentRuler.Parent as RadTabItem)).Content = null;
            }
        }

        public void toSaved(RadTabItem item)
        {
            // Headers that are not StackPanels, or have no Image, are left as they are.
            StackPanel sp = (item.Header as StackPanel);
            if (sp != null)
            {
                Image img = getImageFromStackPanel(sp);
                if (img != null)
                {
                    img.Source = typeIcons["saved"];
                }
            }
        }
        public void tounSaved(RadTabItem item)
        {
            StackPanel sp = (item.Header as StackPanel);
            if (sp != null)
            {
                Image img = getImageFromStackPanel(sp);
                if (img != null)
                {
                    img.Source = typeIcons["unsaved"];
                }
            }
        }
        /// <summary>
        /// Returns the first Image child, which for headers from setTabInformation is the status
        /// icon added first.
        /// </summary>
        private Image getImageFromStackPanel(StackPanel sp)
        {
            foreach (UIElement ui in sp.Children)
            {
                if (ui is Image)
                {
                    Image img = ui as Image;
                    return img;
                }
            }
            return null;
        }


        /// <summary>
        /// The close button's text is its content, not a TextBlock child, so the first TextBlock
        /// found is the name; returns "" when there is none.
        /// </summary>
        public string getDocNameFromStackPanel(StackPanel sp)
        {
            foreach (UIElement ui in sp.Children)
            {
                if (ui is TextBlock)
                {
                    TextBlock txt = ui as TextBlock;
                    return txt.Text;
                }
            }
            return "";
        }

        tabObject temp = null;

        /// <summary>
        /// Does nothing unless both arguments are non-null. The child order image, name, button is
        /// what getImageFromStackPanel and getDocNameFromStackPanel rely on when they take the
        /// first match.
        /// </summary>
        public void setTabInformation(tabObject to, RadTabItem tab)
        {

            if (tab != null && to != null)
            {
                // The Tag lets Rename and CloseUnchangedNewTab get back to the tab's document.
                tab.Tag = to;
                System.Windows.Controls.StackPanel sp = new System.Windows.Controls.StackPanel();
                sp.Orientation = System.Windows.Controls.Orientation.Horizontal;
                System.Windows.Controls.Image img = new System.Windows.Controls.Image();
                img.Width = 16;
                img.Height = 16;
                // A save status of false shows the unsaved icon; true shows the saved one.
                if (to.getSaveStatus() == false)
                {
                    img.Source = typeIcons["unsaved"];
                }
                else
                {
                    img.Source = typeIcons["saved"];
                }
                img.Margin = new Thickness(0, 0, 8, 2);
                sp.Children.Add(img);
                TextBlock txt = new TextBlock();
                txt.Text = to.getDocumentName();
                sp.Children.Add(txt);

                tab.Header = sp;


                temp = to;
                RadRibbonButton radButton = new RadRibbonButton();
                radButton.Content = (object)" X ";
                radButton.Foreground = System.Windows.Media.Brushes.Red;
                radButton.FontWeight = FontWeights.Bold;
                radButton.Height = 5;
                radButton.Margin = new Thickness(10, -5, 0, 0);
                radButton.Click += new System.Windows.RoutedEventHandler(btn_Click);
                // The click handler receives the button as sender, so the Tag carries the owning
                // tab along to btn_close_document_Click.
                radButton.Tag = tab;


                sp.Children.Add(radButton);
                tab.Background = System.Windows.Media.Brushes.LightGray;
                tab.BorderBrush = System.Windows.Media.Brushes.Gray;
                tab.BorderThickness = new Thickness(1, 1, 1, 0);
                tab.Margin = new Thickness(0, 0, 0, 2);

            }
        }
        /// <summary>
        /// Static, so it needs no instance; it renames both the tabObject and the first header
        /// TextBlock, and changes nothing when the Tag is not a tabObject.
        /// </summary>
        public static void Rename(RadTabItem tabItem, string newName)
        {
            var to = tabItem.Tag as tabObject;
            if (to != null)
            {
                to.setDocumentName(newName);
                var sp = tabItem.Header as StackPanel;
                if (sp != null)
                {
                    var txt = sp.Children.OfType<TextBlock>().FirstOrDefault();
                    if (txt != null)
                        txt.Text = newName;
                }
            }
        }

        //Event for closebtn from tab
        public void btn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            editor.btn_close_document_Click(sender, e);
        }


        /// <summary>
        /// Unlike getDocNameFromStackPanel, this sets every TextBlock child, not only the first.
        /// </summary>
        public void setDocnameFromStackPanel(StackPanel sp, string docName)
        {
            foreach (UIElement ui in sp.Children)
            {
                if (ui is TextBlock)
                {
                    TextBlock txt = ui as TextBlock;
                    txt.Text = docName;
                }
            }
        }


        /// <summary>
        /// Removes at most one tab: the first whose tabObject has BookId below zero and save status
        /// true, i.e. a new, unedited document. A tab with BookId -1 and status true is closed;
        /// with status false, or BookId 5, it stays.
        /// </summary>
        private void CloseUnchangedNewTab(RadTabControl tC)
        {
            //check if tab with newly created document exists with no changes
            RadTabItem item = tC.Items.OfType<RadTabItem>().FirstOrDefault(item2 => item2.Tag is tabObject && ((tabObject)item2.Tag).BookId < 0 && ((tabObject)item2.Tag).getSaveStatus() == true);
            if (item != null)
            {
                tC.Items.Remove(item);
            }
        }



    }
}
