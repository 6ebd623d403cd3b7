/*
 * Builds the add-in's ribbon group from one table of button names and the conditions each button
 * needs. It keeps the buttons' enabled state and screen tips in step with two inputs: the
 * ribbon-wide switch from SetEnabled and the per-condition flags from the other setters. Each
 * setter ends in UpdateButtons, which recomputes every button from scratch, so the order of the
 * setter calls does not matter. Clicks are passed on as ButtonClick with the button's name, which
 * is also its label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Tools.Ribbon;
using SingleFeeder;

namespace SingleFeederWordAddIn
{
    /// <summary>
    /// The add-in's tab in Word: one button per action, named after its WordAction. A button is
    /// enabled while the ribbon is and every condition it rests on holds; otherwise its screen tip
    /// tells why not.
    /// </summary>
    public partial class SingleFeederWordRibbon : RibbonBase
    {
        #region Fields

        /// <summary>
        /// Each value is one fact about the active document; a button lists the facts it needs.
        /// </summary>
        private enum Condition
        {
            Document,
            SavedDocument,
            BaseLanguageOnly,
            NotForModule,
            NotForTextBlock
        }

        /// <summary>
        /// The table's order is the buttons' order in the group, and every button name must appear
        /// here, since UpdateButtons looks each button up with First. Buttons with no conditions
        /// depend only on the ribbon-wide switch.
        /// </summary>
        private static readonly KeyValuePair<string, Condition[]>[] buttonConditions =
        {
            Button(nameof(WordAction.OpenDOCXDocument)),
            Button(nameof(WordAction.OpenDOCXModule)),
            Button(nameof(WordAction.OpenDOCXTextBlock)),
            Button(nameof(WordAction.InsertDOCXDocument), Condition.Document, Condition.NotForModule, Condition.NotForTextBlock),
            Button(nameof(WordAction.InsertDOCXModule), Condition.Document, Condition.NotForModule, Condition.NotForTextBlock),
            Button(nameof(WordAction.InsertDOCXTextBlock), Condition.Document),
            Button(nameof(WordAction.InsertDataBaseImage), Condition.Document),
            Button(nameof(WordAction.InsertFileSystemImage), Condition.Document),
            Button(nameof(WordAction.InsertVariable), Condition.Document),
            Button(nameof(WordAction.SaveSentences), Condition.Document, Condition.BaseLanguageOnly),
            Button(nameof(WordAction.SaveCorrections), Condition.Document, Condition.SavedDocument),
            Button(nameof(WordAction.Settings))
        };

        /// <summary>
        /// The conditions that do not hold, with the reason shown on their buttons.
        /// </summary>
        private readonly Dictionary<Condition, string> failedConditions = new Dictionary<Condition, string>();
        private RibbonGroup group;
        private string disabledCaption;
        /// <summary>
        /// True by default, so the settings button is usable before the first SetEnabled call.
        /// </summary>
        private bool enableSettings = true;

        #endregion

        public SingleFeederWordRibbon()
            : base(Globals.Factory.GetRibbonFactory())
        {
            // Runs after the field initializers, so failedConditions already exists when
            // InitializeComponent calls UpdateButtons.
            InitializeComponent();
        }

        public event EventHandler<SFRibbonEventArgs> ButtonClick;

        #region Properties

        public static string MsgSaveBaseLanguageOnly
        {
            // The format receives the base language's long name.
            get { return string.Format(SharedTextResources.msgDocumentSaveOnlyBaseLanguage_Format, SFSpan.GetBaseLanguageLong()); }
        }

        /// <summary>
        /// False until SetEnabled(true, ...) is called, so after construction only the settings
        /// button is enabled.
        /// </summary>
        public bool IsEnabled { get; private set; }

        /// <summary>
        /// The language (short name) the ribbon works in.
        /// </summary>
        public string SelectedLanguage { get; private set; }

        #endregion

        #region State

        /// <summary>
        /// Enables or disables every button; a disabled ribbon keeps the settings button when
        /// enableSettings is set.
        /// </summary>
        public void SetEnabled(bool enabled, string caption, bool enableSettings)
        {
            IsEnabled = enabled;
            disabledCaption = caption;
            this.enableSettings = enableSettings;
            UpdateButtons();
        }

        /// <summary>
        /// Passing false with a caption disables every button that needs a document and shows that
        /// caption as its tip.
        /// </summary>
        public void SetEnabledDocument(bool enabled, string caption)
        {
            SetCondition(Condition.Document, enabled, caption);
        }

        public void SetEnabledSavedDocument(bool enabled, string caption)
        {
            SetCondition(Condition.SavedDocument, enabled, caption);
        }

        public void SetEnabledBaseLanguageOnly(bool enabled, string caption)
        {
            SetCondition(Condition.BaseLanguageOnly, enabled, caption);
        }

        public void SetEnabledNotForModule(bool enabled, string caption)
        {
            SetCondition(Condition.NotForModule, enabled, caption);
        }

        public void SetEnabledNotForTextBlock(bool enabled, string caption)
        {
            SetCondition(Condition.NotForTextBlock, enabled, caption);
        }

        public void SetSelectedLanguage(string languageShort)
        {
            // Only stored; no button depends on it.
            SelectedLanguage = languageShort;
        }

        /// <summary>
        /// A condition that holds is removed. A condition that fails stores its caption, replacing
        /// any earlier caption.
        /// </summary>
        private void SetCondition(Condition condition, bool holds, string caption)
        {
            if (holds)
            {
                failedConditions.Remove(condition);
            }
            else
            {
                failedConditions[condition] = caption;
            }
            UpdateButtons();
        }

        private void UpdateButtons()
        {
            foreach (RibbonControl button in group.Items)
            {
                // This lookup always succeeds for these buttons, because InitializeComponent takes
                // their names from the same table.
                Condition[] conditions = buttonConditions.First(pair => pair.Key == button.Name).Value;
                // Kept in the button's listed order, so the first failed condition's caption is
                // shown: InsertDOCXDocument with both Document and NotForModule failed shows the
                // Document caption.
                Condition[] failed = conditions.Where(failedConditions.ContainsKey).ToArray();
                if (!IsEnabled)
                {
                    // A disabled ribbon ignores the conditions: only Settings may stay enabled,
                    // and every other button shows disabledCaption.
                    button.Enabled = enableSettings && button.Name == nameof(WordAction.Settings);
                    button.ScreenTip = button.Enabled ? null : disabledCaption;
                }
                else
                {
                    button.Enabled = failed.Length == 0;
                    // failed[0] exists here, because a button is disabled only when at least one
                    // of its conditions failed.
                    button.ScreenTip = button.Enabled ? null : failedConditions[failed[0]];
                }
            }
        }

        #endregion

        #region Designer

        /// <summary>
        /// Keeps the table entries short.
        /// </summary>
        private static KeyValuePair<string, Condition[]> Button(string action, params Condition[] conditions)
        {
            return new KeyValuePair<string, Condition[]>(action, conditions);
        }

        /// <summary>
        /// Creates one button per table entry, using the entry's name as both name and label, then
        /// applies the initial enabled state at once.
        /// </summary>
        private void InitializeComponent()
        {
            RibbonTab tab = Factory.CreateRibbonTab();
            tab.Name = "tabSingleFeeder";
            tab.Label = "SingleFeeder";
            group = Factory.CreateRibbonGroup();
            group.Name = "grpSingleFeeder";
            group.Label = "SingleFeeder";
            foreach (KeyValuePair<string, Condition[]> pair in buttonConditions)
            {
                RibbonButton button = Factory.CreateRibbonButton();
                button.Name = pair.Key;
                button.Label = pair.Key;
                button.Click += button_Click;
                group.Items.Add(button);
            }
            tab.Groups.Add(group);
            Tabs.Add(tab);
            UpdateButtons();
        }

        private void button_Click(object sender, RibbonControlEventArgs e)
        {
            // The control's name identifies the action; the label is passed on as well.
            ButtonClick?.Invoke(this, new SFRibbonEventArgs(e.Control.Name, e.Control.Label));
        }

        #endregion
    }
}
