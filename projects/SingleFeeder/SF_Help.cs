/*
 * Names where log and status messages go, how their text is formatted, and which editor tab a tip
 * points to.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace SingleFeeder
{
    public enum log_target
    {
        SingleFeeder,
        SF_DatabaseManager,
        SF_Editor,
        Error,
        NoFormatting,
        ALL,
        CONSOLE,
        EXCEPTION,
        LOGGING_AREA,
        formatted,
        status,
        /// <summary>
        /// The default target of IMain.setStatusLabelAndStatusProgress.
        /// </summary>
        status_label,
        status_label_and_log,
        log
    }

    public enum log_formatting
    {
        normal,
        bold,
        italic,
        underlined,
        strike_trough,
        sub_script,
        super_script,
        /// <summary>
        /// NONE, rather than normal, is the default formatting in
        /// IMain.setStatusLabelAndStatusProgress.
        /// </summary>
        NONE,
        welcomeMessage
    }

    public enum tip_target_Editor
    {
        TAB_Write,
        TAB_Insert,
        TAB_Languages,
        TAB_Variants,
        TAB_Formatting,
        TAB_Output,
        TAB_Readin,
        TAB_XML_Scheme,
        TAB_Mailings
    }
}
