/*
 * Builds the WPF tree item and two checks used across the SingleFeeder screens.
 * TreeViewItemMultiSelect draws its header as a horizontal panel holding a colored marker line, an
 * icon and a text block, and on mouse clicks it works with its parent TreeViewMultiSelect to keep
 * a multi-item selection. CheckTextLengthVariances loads its limits from IDatabaseCommands once,
 * then asks for word and character counts of all span ids in one call and flags translation sets
 * whose target text grows too much. NumbersValidator turns a number string into a NumbersDocument
 * and accepts it either outright or when its database matches the current server and database.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Media.Imaging;
using ImageSnappingToPixels;
using System.Windows.Input;


using System.Windows.Media.Animation;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Windows.Resources;

namespace SingleFeeder
{
    #region TreeViewItemMultiSelect Class
    /// <summary>
    /// Tree item whose Header is a StackPanel rather than text, so the text is read and written
    /// through HeaderText and the panel background through Highlight and UnColor.
    /// </summary>
    public class TreeViewItemMultiSelect : TreeViewItem
    {
        public TreeViewItemMultiSelect(TreeViewMultiSelect parentTreeView, TreeViewItemType itemType)
        {
            // Depth starts at -1, not at the field default of 0, until the caller assigns a real
            // level.
            Depth = -1;
            StackPanel sp = new StackPanel();
            sp.Orientation = Orientation.Horizontal;
            this.Header = sp;
            // A vertical stroke 15 units high and 3 thick at x = 2 acts as the marker; it has no
            // stroke color until MarkerBrush is set.
            line = new Line() { X1 = 2, Y1=0, X2 = 2, Y2=15};
            line.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            line.StrokeThickness = 3;
            sp.Children.Add(line);
            icon = new ImageSnappingToPixels.Bitmap();
            // iconSource is still null here, so the image stays empty until Icon is assigned.
            icon.Source = iconSource;
            sp.Children.Add(icon);
            textBlock = new TextBlock();
            textBlock.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            textBlock.Height = 12;
            textBlock.FontSize = 12;
            sp.Children.Add(textBlock);
            this.parentTreeView = parentTreeView;
            this.ItemType = itemType;
        }

        /// <summary>
        /// Only sizes 10, 12 and 14 change the text block, giving height/font pairs of 12/10, 17/12
        /// and 16/14. Any other size, such as 11, keeps the current height and font size, but the
        /// font family is applied in every case.
        /// </summary>
        public void setSizeandFamily(double size, FontFamily font)
        {
            if(size == 10)
            {
                textBlock.Height = 12;
                textBlock.FontSize = 10;
            }
            else if(size == 12)
            {
                textBlock.Height = 17;
                textBlock.FontSize = 12;
            }
            else if(size == 14)
            {
                textBlock.Height = 16;
                textBlock.FontSize = 14;
            }
            textBlock.FontFamily = font;
        }

        /// <summary>
        /// Kept apart from the image so the selection handlers can reassign it.
        /// </summary>
        private BitmapSource iconSource;
        private TextBlock textBlock;
        private Bitmap icon;

        private Line line;

        /// <summary>
        /// Read for AllowMultiSelect and AddTreeViewItemToSelection; generated child containers
        /// receive the same reference.
        /// </summary>
        private TreeViewMultiSelect parentTreeView;
        private Brush markerBrush;

        /// <summary>
        /// Child containers are built as TreeViewItemMultiSelect with the same parent tree and type
        /// Unkown, so generated children also take part in multi-select.
        /// </summary>
        protected override System.Windows.DependencyObject GetContainerForItemOverride()
        {
            return new TreeViewItemMultiSelect(parentTreeView, TreeViewItemType.Unkown);
        }

        protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            // With multi-select off, only the base handling below runs.
            if (parentTreeView.AllowMultiSelect)
            {
                // Ctrl+click on a selected item clears its selection. A click on an unselected
                // item that already has focus selects it and registers it with the parent. The
                // base handler runs after either branch.
                if (IsSelected && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
                    IsSelected = false;

                else if (!IsSelected && IsFocused)
                {
                    IsSelected = true;
                    parentTreeView.AddTreeViewItemToSelection(this);
                }
            }

            base.OnMouseLeftButtonDown(e);
        }
        
        /// <summary>
        /// Unkown is the spelling used by the field default and by generated child containers.
        /// </summary>
        public enum TreeViewItemType
        {
            Document,
            Picture,
            Category,
            ExternalData,
            Unkown
        }
        
        /// <summary>
        /// Setting updates both the stored source and the displayed image.
        /// </summary>
        public BitmapSource Icon
        {
            set
            {
                iconSource = value;
                icon.Source = iconSource;
            }
            get
            {
                return iconSource;
            }
        }

        TreeViewItemType itemType = TreeViewItemType.Unkown;
        public TreeViewItemType ItemType
        {
            get
            {
                return itemType;
            }
            set
            {
                itemType = value;
            }
        }

        int depth = 0;
        public int Depth {
            get {
                return depth;
            }
            set {
                depth = value;
            }
        }

        /// <summary>
        /// Both selection handlers put the same stored source back after base handling, so the icon
        /// is identical in both states.
        /// </summary>
        protected override void OnUnselected(System.Windows.RoutedEventArgs args)
        {
            base.OnUnselected(args);
            icon.Source = iconSource;
        }

        protected override void OnSelected(System.Windows.RoutedEventArgs args)
        {
            base.OnSelected(args);
            icon.Source = iconSource;
        }

        /// <summary>
        /// Maps to the text block inside the header panel, not to Header itself.
        /// </summary>
        public string HeaderText
        {
            get
            {
                return textBlock.Text;
            }
            set
            {
                textBlock.Text = value;
            }
        }

        /// <summary>
        /// Write-only; each set builds a new SolidColorBrush from the color and puts it on the
        /// marker line.
        /// </summary>
        public Color MarkerBrush
        {
            set
            {
                line.Stroke = markerBrush = new SolidColorBrush(value);
            }
        }

        /// <summary>
        /// Casts Header to StackPanel, so this throws if Header has been replaced with another
        /// object.
        /// </summary>
        public void Highlight()
        {
            ((StackPanel)Header).Background = SystemColors.MenuHighlightBrush;
        }

        /// <summary>
        /// A null background removes the highlight and lets the parent background show.
        /// </summary>
        internal void UnColor()
        {
            ((StackPanel)Header).Background = null;
        }
    }
    #endregion

    #region Check Text Length Variances

    #region CheckTextLengthVariances
    /// <summary>
    /// Checks the translationset numbers if they contain variances, this were the translated text 
    /// shall be longer as the source text but not OTB's. Invalid checking can occure if a companie
    /// got their OTN's in another language.
    /// </summary>
    public class CheckTextLengthVariances
    {
        #region _constructor_
        /// <summary>
        /// Creates a new instance of the <see cref="CheckTextLengthVariances"/> with the related 
        /// dictionaries that contains the primary and secondary spanids with the translationset id as keys.
        /// </summary>
        /// <param name="sourceSpanIds">The primary span ids.</param>
        /// <param name="targetSpanIds">The secondary span ids.</param>
        public CheckTextLengthVariances(Dictionary<int, int> sourceSpanIds, Dictionary<int, int> targetSpanIds)
        {
            // Both dictionaries map a translation set id to a span id: source text in the first,
            // target text in the second.
            this.sourceSpanIds = sourceSpanIds;
            this.targetSpanIds = targetSpanIds;
            dbCommands = SF_Resolver.Resolve<IDatabaseCommands>();
            // The three limits are read once here; later changes in the database are not seen by
            // this instance.
            dbCommands.GetTextLengthVarianceCheckValues(out maxPercentage, out maxWords, out minCharacters);
        }
        #endregion

        #region MaxPercentage
        byte maxPercentage;
        public byte MaxPercentage
        {
            get
            {
                return maxPercentage;
            }
        }
        #endregion

        #region GetTranslationSetIdsWithVariance
        /// <summary>
        /// Returns the translation set ids whose target text is too long compared with its source.
        /// </summary>
        public List<int> GetTranslationSetIdsWithVariance()
        {
            List<int> result = new List<int>();
            // If either dictionary is empty, an empty list is returned without a database call.
            if (sourceSpanIds.Count > 0 && targetSpanIds.Count > 0)
            {
                // One query covers the span ids of both sides. In each returned pair, Key is used
                // as the word count and Value as the character count.
                Dictionary<int, KeyValuePair<int, int>> idsAndLength =
                    dbCommands.GetSpanWordsAndCharacters(sourceSpanIds.Values.Concat(targetSpanIds.Values).ToList());
                // compare the two checkLength values of each translationset and check the following
                // - both span ids does exists in the dictionary with the returned values.
                // - secondary checkLength value is greater as the primary.
                // - primary checkLength value is greater then minCharacters.
                foreach (int tsid in sourceSpanIds.Keys)
                {
                    // Translation sets that have no target span are skipped.
                    if (targetSpanIds.ContainsKey(tsid))
                    {
                        int primary = sourceSpanIds[tsid];
                        int secondary = targetSpanIds[tsid];
                        if (idsAndLength.ContainsKey(primary) && idsAndLength.ContainsKey(secondary))
                        {
                            KeyValuePair<int, int> primaryRow = idsAndLength[primary];
                            KeyValuePair<int, int> secondaryRow = idsAndLength[secondary];

                            int primaryLength = primaryRow.Value;
                            int secondaryLength = secondaryRow.Value;

                            // The source must have at most maxWords words and more than
                            // minCharacters characters, and the target must be strictly longer.
                            // Because minCharacters is a byte, primaryLength is at least 1, so the
                            // division below cannot be by zero.
                            if (primaryRow.Key <= maxWords && primaryLength  > minCharacters && primaryLength < secondaryLength)
                            {
                                // Growth relative to the source: 40 source and 52 target
                                // characters give 12 / 40 * 100 = 30, which is flagged when
                                // maxPercentage is 25. A result exactly equal to the limit is not
                                // flagged.
                                double percentage = ((secondaryLength - primaryLength) / (double)primaryLength) *  100;
                                if (percentage > maxPercentage)
                                    result.Add(tsid);
                            }
                        }
                    }
                }
            }
            // Ids appear in the enumeration order of the source dictionary's keys.
            return result;
        }
        #endregion

        #region GetReportEntry
        /// <summary>
        /// Gets a tranlsationread - in report entry.
        /// </summary>
        public string GetReportEntry()
        {
            // The resource format receives the percentage limit as its only argument.
            return string.Format(SharedTextResources.TranslationReadInReport_TextLengthVariance_Format, MaxPercentage);
        }
        #endregion

        #region _variables_
        Dictionary<int, int> sourceSpanIds;
        Dictionary<int, int> targetSpanIds;
        IDatabaseCommands dbCommands;
        /// <summary>
        /// Stored as bytes, so each limit lies between 0 and 255.
        /// </summary>
        byte maxWords;
        byte minCharacters;
        #endregion
    }
    #endregion

    #endregion

    #region NumbersValidationClass
    public class NumbersValidator
    {
        /// <summary>
        /// Lets the number, server and database be read when GetNumbers runs instead of when the
        /// validator is built.
        /// </summary>
        public delegate string GetStringDelegate();

        #region From Translation Interfaces
        public NumbersValidator(GetStringDelegate getNumber, GetStringDelegate getServer, GetStringDelegate getDatabaseName)
        {
            this.getNumber = getNumber;
            this.getServer = getServer;
            this.getDatabase = getDatabaseName;
        }
        #endregion

        #region From Resolver
        /// <summary>
        /// Uses a fixed number; getNumber is null, so GetNumbers keeps this value.
        /// </summary>
        public NumbersValidator(GetStringDelegate getServer, GetStringDelegate getDatabaseName, string number)
            : this(null, getServer, getDatabaseName)
        {
            this.number = number;
        }
        #endregion
        
        public bool GetNumbers(out NumbersDocument numbers)
        {
            // When a getter is present, it overwrites the stored number on every call.
            if (getNumber != null)
                number = getNumber();
            if(!string.IsNullOrEmpty(number))
            {
                string convertedNumber;
                // An empty number or a failed conversion falls through to the false result.
                if (NumbersConverter.ConvertNumbers(number, out convertedNumber))
                {
                    numbers = new NumbersDocument(convertedNumber);
                    if (numbers.IsValid)
                    {
                        // Dev or Tri documents are accepted without calling getServer or
                        // getDatabase.
                        if (numbers.Dev || numbers.Tri)
                            return true;
                        // check if the parameters are set
                        string server = getServer();
                        string database = getDatabase();
                        // Both names must be non-empty and match the document's database exactly,
                        // comparing case-sensitively with ==.
                        if (!string.IsNullOrEmpty(server) && !string.IsNullOrEmpty(database))
                        {
                            NumbersDatabase fromNumbers = numbers.Database;
                            if (fromNumbers.DatabaseName == database && fromNumbers.ServerName == server)
                                return true;
                        }
                    }
                }
            }
            // Every failure path ends here, so numbers is null whenever false is returned.
            numbers = null;
            return false;
        }

        private GetStringDelegate getNumber;
        private GetStringDelegate getServer;
        private GetStringDelegate getDatabase;
        private string number;

        /// <summary>
        /// These static helpers forward directly to NumbersConverter and add no checks of their
        /// own.
        /// </summary>
        public static bool IsDefaultINumber(string iNumber)
        {
            return NumbersConverter.IsDefaultINumber(iNumber);
        }

        public static DateTime ReConvertINumber(string iNumber)
        {
            return NumbersConverter.ReConvertINumber(iNumber);
        }

        public static int ReadINumberCounter(string iNumber)
        {
            return NumbersConverter.ReadINumberCounter(iNumber);
        }

        public static string[] SplitINumber(string iNumber)
        {
            return NumbersConverter.SplitINumber(iNumber);
        }

        public static string ConvertInINumber(DateTime datetime)
        {
            return NumbersConverter.ConvertInINumber(datetime);
        }

        public static string UpdateINumberCounter(string iNumber, int count)
        {
            return NumbersConverter.UpdateINumberCounter(iNumber, count);
        }
    }

    #endregion
}
