/*
 * Decides whether an export should stop because some text spans are flagged as not found, and
 * warns the user about them. WarnOrCancelDueToNotFounds uses HasNotFounds to scan the nested span
 * collection. Only when a flagged span exists does it call ShowNotFoundWarningMessage, and it
 * treats a No answer as a cancel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;

namespace SingleFeeder
{
	public class ExportHelper
	{
		/// <summary>
		/// Shows (if any) not-found texts warning for export. If list is empty, no warning is shown.
		/// </summary>
		/// <returns>true if cancel was given</returns>
		public static bool WarnOrCancelDueToNotFounds<T>(Dictionary<T, List<KeyValuePair<int, List<SFSpan>>>> allSpans, string exportDocumentName, string exportLanguage, bool canCancelDueToNotFounds = true)
		{
			if (HasNotFounds(allSpans))
			{
				// Cancel means the user answered No. When canCancelDueToNotFounds is false, only
				// an OK button is offered.
				return MessageBoxResult.No == ShowNotFoundWarningMessage(exportDocumentName, exportLanguage, canCancelDueToNotFounds);
			}
			return false;
		}

		/// <summary>
		/// Returns true if there is at least one not-found text span.
		/// </summary>
		public static bool HasNotFounds<T>(Dictionary<T, List<KeyValuePair<int, List<SFSpan>>>> allSpans)
		{
			// Flattens each dictionary value, then each span list. FirstOrDefault stops at the
			// first IsNotFound span, so a null result, including for an empty dictionary, means
			// nothing is flagged.
			return null != allSpans.SelectMany(pairO => pairO.Value).SelectMany(pairI => pairI.Value).FirstOrDefault(span => span.IsNotFound);
		}

		public static MessageBoxResult ShowNotFoundWarningMessage(string exportDocumentName, string exportLanguage, bool canCancelDueToNotFounds, bool notFoundsInDocument = true, bool notFoundsInModules = false)
		{
			var msgBuilder = new StringBuilder();

			// The two flags choose one of three message formats, and each is filled with the
			// document name and the language.
			if (notFoundsInDocument && !notFoundsInModules)
			{
				Console.WriteLine(System.Threading.Thread.CurrentThread.CurrentCulture.DisplayName);
				Console.WriteLine(System.Threading.Thread.CurrentThread.CurrentUICulture.DisplayName);
				msgBuilder.AppendFormat(XamlInterfaceResources.msg_ExportMissingTranslations_Format, exportDocumentName, exportLanguage);
			}
			else if (notFoundsInDocument && notFoundsInModules)
			{
				msgBuilder.AppendFormat(XamlInterfaceResources.msg_ExportMissingTranslationsDocAndMod_Format, exportDocumentName, exportLanguage);
			}
			else if (!notFoundsInDocument && notFoundsInModules)
			{
				msgBuilder.AppendFormat(XamlInterfaceResources.msg_ExportMissingTranslationsModOnly_Format, exportDocumentName, exportLanguage);
			}
			else
			{
				return MessageBoxResult.OK;                 // We don't do anything if there are no notFounds.  This should never be called if !notFoundsInDocument && !notFoundsInModules.
			}
			msgBuilder.Append(' ');
			// The literal "not_found" fills the placeholder naming the marker that the user will
			// see.
			msgBuilder.AppendFormat(XamlInterfaceResources.msg_MarkedAsNotFound, "not_found");
			// The continue-anyway question is only added when the Yes/No dialog below is used.
			if (canCancelDueToNotFounds)
			{
				msgBuilder.Append(' ');
				msgBuilder.Append(XamlInterfaceResources.msg_ContinueAnyway);
			}

			if (canCancelDueToNotFounds)
			{
				return FGMessageBox.Show(msgBuilder.ToString(), XamlInterfaceResources.msg_ExportMissingTranslations_Header, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.OK);
			}
			else
			{
				// If cancelling is not allowed, an informational box with only an OK button is
				// shown.
				const MessageBoxImage imageType = MessageBoxImage.Asterisk;
				return FGMessageBox.Show(msgBuilder.ToString(), XamlInterfaceResources.msg_ExportMissingTranslations_Header, MessageBoxButton.OK, imageType, MessageBoxResult.OK);
			}
		}
	}
}
