/*
 * A dialog that prepares a translation of the editor's text. It shows the editor's selected
 * language as the source, fills a combo box with the other known languages, and splits the given
 * text into non-blank lines. Confirming opens a translateSelectedText dialog with those lines and
 * both language labels, copies that dialog's outcome into userChoice, and closes. The caller reads
 * userChoice after this window closes. The source label and the target entries both use the form
 * "long name (short name)".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace sfEditor_
{
    public partial class translation : Window
    {
        /// <summary>
        /// Holds the non-blank lines of the text passed in; it stays empty when that text is null
        /// or whitespace.
        /// </summary>
        private List<string> sentences = new List<string>();
        private Editor main;
        public enum user_choice { Success, Cancel, Failure };
        /// <summary>
        /// Set on each button path before Close, so the caller can read it once the dialog returns.
        /// </summary>
        public user_choice userChoice;
        string sourceLang = "";
        string targetLang = "";
        SingleFeeder.IDatabaseCommands dbmanager = null; 

        public translation(Editor main, string xaml_code)
        {
            InitializeComponent();
            dbmanager = SingleFeeder.SF_Resolver.Resolve<SingleFeeder.IDatabaseCommands>();
            List<string> all_short_names = new List<string>();
            List<string> all_long_names = new List<string>();
            this.main = main;
            lblSourceLanguage.Content = main.cmbAllUsedLanguages.SelectedValue.ToString() + " (" + dbmanager.GetLanguageShort(main.cmbAllUsedLanguages.SelectedValue.ToString()) + ")";
            all_short_names = new List<string>();
            // The loop pairs the two lists by index, so they must have the same length and order.
            dbmanager.GetAllLanguages(ref all_short_names, ref all_long_names);
            for (int i = 0; i < all_long_names.Count; i++)
            {
                // Contains is a substring test, so every language whose long name includes the
                // source name is left out, not just the source itself; with English as the source,
                // a name such as "English (UK)" is dropped too.
                if (!all_long_names[i].Contains(main.cmbAllUsedLanguages.SelectedValue.ToString()))
                {
                    cmb_all_languages.Items.Add(all_long_names[i] + " (" + all_short_names[i] + ")");
                }
            }
            if (!string.IsNullOrWhiteSpace(xaml_code))
            {
                // Only CRLF breaks split the text; text that uses lone LF characters stays as one
                // sentence.
                string[] separator = new string[] { "\r\n" };
                string[] myLines = xaml_code.Split(separator, StringSplitOptions.None);
                for (int i = 0; i < myLines.Length; i++)
                {
                    if (!string.IsNullOrWhiteSpace(myLines[i]))
                    {
                        sentences.Add(myLines[i]);
                    }
                }
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            userChoice = user_choice.Cancel;
            Close();
        }
        private void btnCreateTranslation_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // SelectedIndex -1 means no target language is chosen; the user is prompted and
                // the window stays open.
                if (cmb_all_languages.SelectedIndex != -1)
                {
                    translateSelectedText translate = new translateSelectedText(main, sentences, lblSourceLanguage.Content.ToString(), cmb_all_languages.SelectedValue.ToString());
                    translate.ShowDialog();
                    // The inner dialog's outcome is mapped to the value of the same name here.
                    if (translate.userChoice == translateSelectedText.user_choice.Success)
                        userChoice = user_choice.Success;
                    else if (translate.userChoice == translateSelectedText.user_choice.Cancel)
                        userChoice = user_choice.Cancel;
                    else if (translate.userChoice == translateSelectedText.user_choice.Failure)
                        userChoice = user_choice.Failure;
                    Close();
                }
                else
                    MessageBox.Show(SingleFeeder.SharedTextResources.translation_msgEnterTargetLanguage);
            }
            catch (Exception ex)
            {
                // Any exception raised while building or showing the inner dialog is logged and
                // reported as Failure, and the window still closes.
                userChoice = user_choice.Failure;
                SingleFeeder.SimpleHelper.LogExceptionAndMethod(ex);
                Close();
            }
        }
    }
}
