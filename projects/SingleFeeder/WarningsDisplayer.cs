/*
 * Shows each DOCX warning message through ConditionallyMessageBox. Each dialog is keyed by warning
 * kind plus source. Only the EXPORT source passes true to GetMessages, and the out dictionary
 * gives each kind's third argument.
 */
namespace SingleFeeder
{
  using System.Collections.Generic;

  using DocumentFormat.OpenXml.Wordprocessing;

  using System.Windows;

  public static class WarningsDisplayer
  {
    public static void ShowDOCXWarnings(DOCXWarnings warnings, DOCXWarningSource source = DOCXWarningSource.OTHER)
    {
      string warning = SharedTextResources.Warning;

      Dictionary<DOCXWarningKind, string> kindAndWantedWarnings;

      foreach (var item in warnings.GetMessages(source == DOCXWarningSource.EXPORT, out kindAndWantedWarnings))
      {
        ConditionallyMessageBox.Show(
          "DOCXWarning" + item.Key + source,
          item.Value,
          kindAndWantedWarnings[item.Key],
          false);
      }
    }
  }
}
