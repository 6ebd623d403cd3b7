/*
 * Drives a suggestion popup for a rich text box. As text is typed after the popup opens, the
 * accumulated search text goes to a recall callback. The returned entries are reduced to their
 * Text="..." values, filtered ignoring case, sorted with prefix matches first and shown in the
 * popup's list. showPopup records the caret's view point, and replaceText later turns that point
 * back into a document position and replaces everything typed since then with the chosen entry.
 * The popup sits beside the caret until wasMoved stores a position, which is used from then on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Telerik.Windows.Controls;
using Telerik.Windows.Documents;
using System.Text.RegularExpressions;
using System.Windows;

namespace sfEditor_.Intellisence
{
    /// <summary>
    /// Controls the sentence-suggestion popup. currentSearcher builds up the typed text across
    /// calls and is cleared by trimming or when the popup is hidden.
    /// </summary>
    public class IntellisenceHolder
    {
        private Popup intellisence;
        private RadRichTextBox richTextBox;
        public DocumentPosition startOfIntellisence;
        public DocumentPosition endOfIntellisence;
        private ListBox popupListBox;
        private Func<string, List<string>> recallForSentenceStartingWith;
        private Editor window;
        /// <summary>
        /// View coordinates of the caret when the popup opened. replaceText depends on showPopup
        /// having set this first.
        /// </summary>
        private Point savePoint;

        /// <summary>
        /// A value of (0,0) means wasMoved has stored no position.
        /// </summary>
        private Point lastKnownPosition;

        private System.Collections.Generic.List<int> lineBreakIndexes = new System.Collections.Generic.List<int>();
        public bool wasJustOpened = false;

        private string currentSearcher = "";
        private List<string> currentDatabaseResult = new List<string>();

        public IntellisenceHolder(Popup popup, RadRichTextBox richTextBox, Func<string, List<string>> recallForSentenceStartingWith, Editor window)
        {
            this.recallForSentenceStartingWith = recallForSentenceStartingWith;
            this.intellisence = popup;
            // Expects the popup's child to be a Grid whose second child is the ListBox; any other
            // layout throws here.
            this.popupListBox = ((popup.Child as Grid).Children[1] as ListBox);
            this.richTextBox = richTextBox;
            this.window = window;
        }

        public void showPopup(string withLetter)
        {
            intellisence.IsOpen = true;
            savePoint = richTextBox.ActiveEditorPresenter.GetViewPointFromDocumentPosition(richTextBox.Document.CaretPosition);
            endOfIntellisence = richTextBox.Document.CaretPosition;
            wasJustOpened = true;
        }

        public void hidePopup()
        {
            intellisence.IsOpen = false;
            currentSearcher = "";
            currentDatabaseResult = new List<string>();
        }

        public void handleIntellisence(string withText)
        {
            moveIntellisenceToRightPosition();
            popupListBox.Items.Clear();
            // Each call appends, so the search covers everything typed since the popup opened, not
            // just the latest key.
            currentSearcher += withText;
            if (currentSearcher.Length > 0)
            {
                List<string> wordsFromDatabase = new List<string>();
                bool doExistingFilterChange = currentDatabaseResult.Count > 0;
                wordsFromDatabase = recallForSentenceStartingWith(currentSearcher);
                wordsFromDatabase = getTextFromMatches(wordsFromDatabase, currentSearcher, true);
                currentDatabaseResult = wordsFromDatabase;
                foreach (string currentWord in wordsFromDatabase)
                {
                    popupListBox.Items.Add(currentWord);
                }

                if (popupListBox.Items.Count > 0)
                {
                    // Preselecting the first entry and returning focus to the text box lets typing
                    // continue while a suggestion is ready.
                    popupListBox.SelectedIndex = 0;
                    richTextBox.Focus();
                }
            }
        }

        
        public void deleteLastKey()
        {
            moveIntellisenceToRightPosition();
            popupListBox.Items.Clear();
            try
            {
                // If the search is already empty, Substring throws and the catch hides the popup.
                // Trimming the search down to empty also hides it.
                currentSearcher = currentSearcher.Substring(0, currentSearcher.Length - 1);
                if (currentSearcher.Length == 0)
                {
                    hidePopup();
                    return;
                }
                else if (currentSearcher.Length > 0)
                {
                    List<string> wordsFromDatabase = recallForSentenceStartingWith(currentSearcher);
                    wordsFromDatabase = getTextFromMatches(wordsFromDatabase, currentSearcher, true);
                    foreach (string currentWord in wordsFromDatabase)
                    {
                        popupListBox.Items.Add(currentWord);
                    }
                }
            }
            catch (Exception)
            {
                hidePopup();
            }
        }

        /// <summary>
        /// With fromDb, each entry's Text="..." values are joined; for example, &lt;Run Text="Good
        /// " /&gt;&lt;Run Text="morning" /&gt; gives "Good morning". Entries whose joined text does
        /// not contain the search text, ignoring case, are dropped.
        /// </summary>
        private List<string> getTextFromMatches(List<string> matches, string searcher, bool fromDb)
        {
            List<string> returnStrings = new List<string>();
            foreach (string match in matches)
            {
                string returnText = "";
                if (fromDb)
                {
                    Regex r = new Regex(@"Text=""(.+?)""");
                    foreach (Match m in r.Matches(match))
                    {
                        returnText += m.Groups[1].ToString();
                    }
                    if (returnText.ToLower().Contains(searcher.ToLower())) returnStrings.Add(returnText);
                }
                else
                {
                    if (match.ToLower().Contains(searcher.ToLower())) returnStrings.Add(match);
                }
            }
            returnStrings = SortEntrysForStarter(returnStrings, searcher);
            return returnStrings;
        }

        /// <summary>
        /// Sorts the list, then places entries that start with the search text (ignoring case)
        /// before the rest, keeping sorted order within each group. For example, searching "ab"
        /// over "Haben", "abc" and "Abend" gives "abc", "Abend", "Haben".
        /// </summary>
        private List<string> SortEntrysForStarter(List<string> currentList, string currentSearcher)
        {
            List<string> resultList = new List<string>();
            currentList.Sort();
            List<int> indexOfHasBeenAdded =new List<int>();
            int index = 0;
            foreach (string s in currentList)
            {
                // Substring cannot overrun here, because getTextFromMatches only passes entries
                // that contain the search text and are therefore at least as long.
                if (s.Substring(0, currentSearcher.Length).ToLower() == currentSearcher.ToLower())
                {
                    resultList.Add(s);
                    indexOfHasBeenAdded.Add(index);
                }
                index++;
            }
            for (int i = 0; i < currentList.Count; i++)
            {
                if (!indexOfHasBeenAdded.Contains(i))
                {
                    resultList.Add(currentList[i]);
                }
            }
            return resultList;
        }

        public void replaceText(string s)
        {
            // Deletes from the caret position saved by showPopup up to the current caret, which is
            // the text typed while the popup was open, and then inserts the chosen entry.
            startOfIntellisence = richTextBox.ActiveEditorPresenter.GetDocumentPositionFromViewPoint(new Point(savePoint.X, savePoint.Y));
            richTextBox.Document.DeleteRange(startOfIntellisence, richTextBox.Document.CaretPosition);
            richTextBox.Insert(s);
        }

        public void moveIntellisenceToRightPosition()
        {
            // Without a stored position, the popup sits 40 units right of the caret and 50 below
            // it, shifted up by the editor's currentOffsetForIntellisence. For example, a caret at
            // (100, 200) with an offset of 30 gives (140, 220).
            if (lastKnownPosition.X == 0 && lastKnownPosition.Y == 0)
            {
                Point letterPosition = richTextBox.ActiveEditorPresenter.GetViewPointFromDocumentPosition(richTextBox.Document.CaretPosition);
                intellisence.HorizontalOffset = letterPosition.X + 40;
                intellisence.VerticalOffset = letterPosition.Y - window.currentOffsetForIntellisence + 50;
            }
            else
            {
                intellisence.HorizontalOffset = lastKnownPosition.X;
                intellisence.VerticalOffset = lastKnownPosition.Y;
            }
        }

        /// <summary>
        /// A stored position overrides caret placement for all later moves; passing (0,0) switches
        /// back to caret placement.
        /// </summary>
        public void wasMoved(int newX, int newY)
        {
            lastKnownPosition = new Point(newX, newY);
        }

        public Point getLastKnownPosition()
        {
            return lastKnownPosition;
        }
    }
}
