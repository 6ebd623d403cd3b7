/*
 * Decides whether a license or target-language warning is due and, if so, shows it in a
 * fixed-width, topmost window built around this control. The two public entry points ask the
 * database commands service for the warn-level state. They skip the window when warnings are
 * turned off or the chosen threshold is not reached, and otherwise pass the state to
 * ShowWarnWindow. CreateWindowContent picks one of four factories by warning kind and by whether a
 * limit is fully reached. Each factory fills the icon and three text blocks, with tb2 holding the
 * per-parameter details. Each instance keeps its host window so the OK button can close it, plus a
 * flag for the details toggle.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace SingleFeeder
{
    /// <summary>
    /// Interaction logic for UCLicenseWarning.xaml
    /// </summary>
    public partial class UCLicenseWarning : UserControl
    {
        /// <summary>
        /// Set by ShowWarnWindow right after construction; btnOK_Click needs it assigned.
        /// </summary>
        Window myWindow;
        /// <summary>
        /// Starts false, so the first Details click shows tb2 and the second hides it again.
        /// </summary>
        bool detailsVisible = false;

        /// <summary>
        /// Private, so instances come only from the static factories.
        /// </summary>
        private UCLicenseWarning()
        {
            InitializeComponent();
        }

        public static bool ShowWarnWindowIfNecessary(bool modal, bool showPreWarning)
        {
            // Returns true only when a limit is fully reached and the window was shown. It returns
            // false with no window when warnings are switched off or the threshold for this mode
            // is not met. With showPreWarning true, any reached warn level shows the window, and a
            // fully reached limit still gets the 100% content; with it false, only a fully reached
            // limit does.
            IDatabaseCommands dbCommands = SF_Resolver.Resolve<IDatabaseCommands>();

            bool noWarningChecked;
            bool hundredPercentReached;
            List<ParameterWithWarnlevel> parametersThatReachedWarnlevel;
            bool atLeastOneWarnlevelReached =
                dbCommands.IsWarnLevelReached(out noWarningChecked, out hundredPercentReached, out parametersThatReachedWarnlevel);

            if (noWarningChecked)
            {
                return false;
            }

            if (showPreWarning)
            {
                if (!atLeastOneWarnlevelReached)
                {
                    return false;
                }
            }
            else
            {
                if (!hundredPercentReached)
                {
                    return false;
                }
            }

            //for asynchronous TM versions the cursor might still be a wait cursor, but we want a maximized window to have a normal cursor
            Cursor originalCursor = Mouse.OverrideCursor;
            // Clearing the override gives the normal cursor while the window is open. A modal
            // window gets the old cursor back after it closes; a non-modal one gets it back as
            // soon as Show returns.
            Mouse.OverrideCursor = null;

            ShowWarnWindow(false, modal, hundredPercentReached, parametersThatReachedWarnlevel);

            Mouse.OverrideCursor = originalCursor;

            return hundredPercentReached;
        }

        public static bool ShowLanguageWarningIfNecessary(bool modal, bool showPreWarning)
        {
            // Same flow as ShowWarnWindowIfNecessary, but against the language warn levels, and
            // the window is built as a language warning.
            IDatabaseCommands dbCommands = SF_Resolver.Resolve<IDatabaseCommands>();

            bool noWarningChecked;
            bool hundredPercentReached;
            List<ParameterWithWarnlevel> parametersThatReachedWarnlevel;
            bool atLeastOneWarnlevelReached =
                dbCommands.IsLanguageWarnLevelReached(out noWarningChecked, out hundredPercentReached, out parametersThatReachedWarnlevel);

            if (noWarningChecked)
            {
                return false;
            }

            if (showPreWarning)
            {
                if (!atLeastOneWarnlevelReached)
                {
                    return false;
                }
            }
            else
            {
                if (!hundredPercentReached)
                {
                    return false;
                }
            }


            //for asynchronous TM versions the cursor might still be a wait cursor, but we want a maximized window to have a normal cursor
            Cursor originalCursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = null;

            ShowWarnWindow(true, modal, hundredPercentReached, parametersThatReachedWarnlevel);

            Mouse.OverrideCursor = originalCursor;

            return hundredPercentReached;
        }

        private static UCLicenseWarning CreateWindowContent(bool isLangageWarning, bool hundredPercentReached, List<ParameterWithWarnlevel> parametersThatReachedWarnlevel)
        {
            UCLicenseWarning uCLicenseWarning;
            // Four cases: license or language, each split into the 100% stop-sign variant and the
            // pre-warning variant.
            if (!isLangageWarning)
            {
                if (hundredPercentReached)
                {
                    Console.WriteLine("100% Lizenz-Warnung");
                    uCLicenseWarning = CreateHundredPercentWarning(parametersThatReachedWarnlevel);
                }
                else
                {
                    Console.WriteLine("Lizenz-Vorwarnung");
                    uCLicenseWarning = CreatePreWarning(parametersThatReachedWarnlevel);
                }
            }
            else
            {
                if (hundredPercentReached)
                {
                    Console.WriteLine("100% Zielsprachen-Warnung");
                    uCLicenseWarning = CreateHundredPercentLanguageWarning(parametersThatReachedWarnlevel);
                }
                else
                {
                    Console.WriteLine("Zielsprachen-Vorwarnung");
                    uCLicenseWarning = CreateLanguagePreWarning(parametersThatReachedWarnlevel);
                }
            }
            return uCLicenseWarning;
        }

        private static void ShowWarnWindow(bool isLangageWarning, bool modal, bool hundredPercentReached, List<ParameterWithWarnlevel> parametersThatReachedWarnlevel)
        {
            UCLicenseWarning uCLicenseWarningContent = CreateWindowContent(isLangageWarning, hundredPercentReached,
                parametersThatReachedWarnlevel);
            // The control stores its host window so btnOK_Click can close it.
            uCLicenseWarningContent.myWindow = new Window();
            uCLicenseWarningContent.myWindow.Title = SharedTextResources.UCLicenseWarning_windowTitle;
            uCLicenseWarningContent.myWindow.ResizeMode = ResizeMode.NoResize;
            uCLicenseWarningContent.myWindow.Topmost = true;
            uCLicenseWarningContent.myWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            uCLicenseWarningContent.myWindow.ShowInTaskbar = false;
            // Width is fixed and height follows the content, so showing the details block makes
            // the window taller rather than wider.
            uCLicenseWarningContent.myWindow.Width = 460;
            uCLicenseWarningContent.myWindow.SizeToContent = SizeToContent.Height;
            uCLicenseWarningContent.myWindow.Icon = BitmapFrame.Create(new Uri("pack://application:,,,/SharedControls;component/Images/logo.ico", UriKind.RelativeOrAbsolute));
            uCLicenseWarningContent.myWindow.Content = uCLicenseWarningContent; 
            
            if (modal)
            {
                // ShowDialog blocks until the window closes; Show returns at once and leaves the
                // window open.
                uCLicenseWarningContent.myWindow.ShowDialog();
            }
            else
            {
                uCLicenseWarningContent.myWindow.Show();
            }
        }

        private static UCLicenseWarning CreateHundredPercentLanguageWarning(List<ParameterWithWarnlevel> parametersThatReachedWarnlevel)
        {
            // The nested initializers set properties on the child controls that
            // InitializeComponent created in the private constructor; they do not replace those
            // controls.
            UCLicenseWarning uCLicenseWarning = new UCLicenseWarning()
            {
                imgWarning =
                {
                    Source = BitmapFrame.Create(new Uri("pack://application:,,,/SharedControls;component/Images/StopSignSmall3.png", UriKind.RelativeOrAbsolute))
                },
                tb1 =
                {
                    Text = SharedTextResources.UCLicenseWarning_tb1_100PercentWarning,
                },
                tb2 =
                {
                    Text = GenerateLanguageDetailsText(parametersThatReachedWarnlevel),
                },
                tb3 =
                {
                    Text = string.Format(SharedTextResources.UCLicenseWarning_tb3_100PercentLanguageWarning_Format,
                        SharedTextResources.UCLicenseWarning_tb3_contact),
                }
            };
            return uCLicenseWarning;
        }

        private static string GenerateLanguageDetailsText(List<ParameterWithWarnlevel> parametersThatReachedWarnlevel)
        {
            // Starts from the common details header and adds one line for the language-count
            // parameter. The loop stops at the first NumberOfLanguagesWarn entry. lang is null
            // only for an empty list, in which case only the header is returned.
            string detailsText = SharedTextResources.UCLicenseWarning_tb2_Part1;
            ParameterWithWarnlevel lang = null;
            for (int i = 0; i < parametersThatReachedWarnlevel.Count; i++)
            {
                lang = parametersThatReachedWarnlevel[i];
                if (lang.ParameterName == TblDatabaseSettingsColumn.NumberOfLanguagesWarn)
                {
                    break;
                }

            }
            if (lang == null)
            {
                return detailsText;
            }

            // Both values are truncated by the int casts, e.g. a current value of 7.9 against a
            // limit of 10 prints as 7 and 10.
            detailsText += string.Format(SharedTextResources.UCLicenseWarning_tb2_Part6_Format,
                (int)lang.CurrentValue,
                (int)lang.Limit);
            detailsText += "\r\n";
            Console.WriteLine(detailsText.Replace("\r\n\r\n", "\r\n"));

            return detailsText;
        }
        private static int CalculateNumberOfLeftLanguages(List<ParameterWithWarnlevel> parametersThatReachedWarnlevel)
        {
            // Finds the language entry the same way as GenerateLanguageDetailsText and returns
            // limit minus current after truncating both. For example, limit 10 and current 8.6
            // give 10 - 8 = 2. An empty list gives 0, and the result is zero or negative once the
            // count is at or over the limit.
            int numLeft = 0;
            ParameterWithWarnlevel lang = null;
            for (int i = 0; i < parametersThatReachedWarnlevel.Count; i++)
            {
                lang = parametersThatReachedWarnlevel[i];
                if (lang.ParameterName == TblDatabaseSettingsColumn.NumberOfLanguagesWarn)
                {
                    break;
                }

            }
            if (lang == null)
            {
                return numLeft;
            } 
             
            numLeft = (int)lang.Limit - (int)lang.CurrentValue;
            return numLeft;
        }

        private static UCLicenseWarning CreateLanguagePreWarning(List<ParameterWithWarnlevel> parametersThatReachedWarnlevel)
        {
            UCLicenseWarning uCLicenseWarning = new UCLicenseWarning();
            uCLicenseWarning.imgWarning.Source = BitmapFrame.Create(new Uri("pack://application:,,,/SharedControls;component/Images/Warning.png", UriKind.RelativeOrAbsolute));

            uCLicenseWarning.tb1.Text = SharedTextResources.UCLicenseWarning_tb1_PreWarning;

            uCLicenseWarning.tb2.Text = GenerateLanguageDetailsText(parametersThatReachedWarnlevel);

            int numLeft = CalculateNumberOfLeftLanguages(parametersThatReachedWarnlevel);

            // The suffix goes into the format string next to the count: 2 or more left gives "n",
            // while 1, 0 or a negative count gives an empty suffix.
            string optionalN = "n";
            if (numLeft <= 1)
            {
                optionalN = "";
            }

            uCLicenseWarning.tb3.Text = string.Format(SharedTextResources.UCLicenseWarning_tb3_LanguagePreWarning_Format,
                numLeft, optionalN,
                SharedTextResources.UCLicenseWarning_tb3_contact);

            return uCLicenseWarning;
        }

        private static UCLicenseWarning CreateHundredPercentWarning(List<ParameterWithWarnlevel> parametersThatReachedWarnlevel)
        {
            UCLicenseWarning uCLicenseWarning = new UCLicenseWarning();
            uCLicenseWarning.imgWarning.Source = BitmapFrame.Create(new Uri("pack://application:,,,/SharedControls;component/Images/StopSignSmall3.png", UriKind.RelativeOrAbsolute));

            uCLicenseWarning.tb1.Text = SharedTextResources.UCLicenseWarning_tb1_100PercentWarning;

            uCLicenseWarning.tb2.Text = GenerateParameterText(parametersThatReachedWarnlevel);

            // The insert text is dropped from tb3 when any reached parameter is
            // LicenseLastUpdatedTime or DbLastUpdatedTime. The loop keeps going after a match, but
            // the result is the same.
            string insert = SharedTextResources.UCLicenseWarning_tb3_100PercentWarning_insert;
            for (int i = 0; i < parametersThatReachedWarnlevel.Count; i++)
            {
                ParameterWithWarnlevel p = parametersThatReachedWarnlevel[i];
                if (p.ParameterName == TblDatabaseSettingsColumn.LicenseLastUpdatedTime ||
                    p.ParameterName == TblDatabaseSettingsColumn.DbLastUpdatedTime)
                {
                    insert = "";
                }
            }

            uCLicenseWarning.tb3.Text = string.Format(SharedTextResources.UCLicenseWarning_tb3_100PercentWarning_Format,
                insert,
                SharedTextResources.UCLicenseWarning_tb3_contact);

            return uCLicenseWarning;
        }

        private static UCLicenseWarning CreatePreWarning(List<ParameterWithWarnlevel> parametersThatReachedWarnlevel)
        {
            // Same initializer pattern as CreateHundredPercentLanguageWarning, using the general
            // parameter details instead of the language-only text.
            UCLicenseWarning uCLicenseWarning = new UCLicenseWarning()
            {
                imgWarning =
                {
                    Source = BitmapFrame.Create(new Uri("pack://application:,,,/SharedControls;component/Images/Warning.png", 	UriKind.RelativeOrAbsolute))
                },
                tb1 =
                {
                    Text = SharedTextResources.UCLicenseWarning_tb1_PreWarning
                },
                tb2 =
                {
                    Text = GenerateParameterText(parametersThatReachedWarnlevel)
                },
                tb3 =
                {
                    Text = string.Format(SharedTextResources.UCLicenseWarning_tb3_PreWarning_Format,
                        SharedTextResources.UCLicenseWarning_tb3_contact)
                }
            };
            return uCLicenseWarning;
        }

        private static string GenerateParameterText(List<ParameterWithWarnlevel> parametersThatReachedWarnlevel)
        {
            // Builds the details from the shared header plus one formatted line per recognised
            // parameter, in list order. Entries with other names add nothing, and an empty list
            // yields the header and a trailing line break.
            string detailsText = SharedTextResources.UCLicenseWarning_tb2_Part1;

            for (int i = 0; i < parametersThatReachedWarnlevel.Count; i++)
            {
                ParameterWithWarnlevel par = parametersThatReachedWarnlevel[i];

                if (par.ParameterName == TblDatabaseSettingsColumn.NumberOfNodesWarn)
                {
                    // Convert.ToInt32 rounds to nearest with ties to even, unlike the int casts in
                    // the language path. A current value of 7.6 therefore shows as 8 here but 7
                    // there.
                    int current = Convert.ToInt32(par.CurrentValue);
                    int limit = Convert.ToInt32(par.Limit);
                    detailsText += string.Format(SharedTextResources.UCLicenseWarning_tb2_Part2_Format,
                        current, limit);
                }

                if (par.ParameterName == TblDatabaseSettingsColumn.DbFileLimitWarn)
                {
                    // Current values are rounded to one decimal place, e.g. 12.347 shows as 12.3;
                    // the limit is passed unrounded.
                    detailsText += string.Format(SharedTextResources.UCLicenseWarning_tb2_Part3_Format,
                        Math.Round(par.CurrentValue, 1), par.Limit);
                }

                if (par.ParameterName == TblDatabaseSettingsColumn.LicenseLastUpdatedTime)
                {
                    detailsText += string.Format(SharedTextResources.UCLicenseWarning_tb2_Part4_Format,
                        Math.Round(par.CurrentValue, 1), par.Limit);
                }

                if (par.ParameterName == TblDatabaseSettingsColumn.DbLastUpdatedTime)
                {
                    detailsText += string.Format(SharedTextResources.UCLicenseWarning_tb2_Part5_Format,
                        Math.Round(par.CurrentValue, 1), par.Limit);
                }

                if (par.ParameterName == TblDatabaseSettingsColumn.NumberOfLanguagesWarn)
                {
                    // Convert.ToInt16 rounds like Convert.ToInt32 above, so this line can differ
                    // by one from the truncated count in GenerateLanguageDetailsText.
                    detailsText += string.Format(SharedTextResources.UCLicenseWarning_tb2_Part6_Format,
                        Convert.ToInt16(par.CurrentValue),
                        Convert.ToInt16(par.Limit));
                }
               
            }
            detailsText += "\r\n";
            // The console copy collapses blank lines; the returned text keeps them.
            Console.WriteLine(detailsText.Replace("\r\n\r\n", "\r\n"));
            
            return detailsText;

        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Closing the host window also ends a ShowDialog call waiting in ShowWarnWindow.
            myWindow.Close();
        }

        private void btnDetails_Click(object sender, RoutedEventArgs e)
        {
            // Toggles tb2 and its separator together, so they are always shown or hidden as a
            // pair.
            detailsVisible = !detailsVisible;

            if (detailsVisible)
            {
                tb2.Visibility = Visibility.Visible;
                separator2.Visibility = Visibility.Visible;
            }
            else
            {
                tb2.Visibility = Visibility.Collapsed;
                separator2.Visibility = Visibility.Collapsed;
            }
        }
    }
}
