/*
 * Holds one book's translation import as a dictionary of span-level groups keyed by span id, and
 * runs bulk operations across them: validation, report queries, copying and cleanup. Groups added
 * through AddTranslationGroup get this wrapper as their Parent. Validate combines per-sentence
 * flags with the shared TranslationDataErrors list to set each group's Error or Warning and
 * Status, then removes the errors it used from that list. Later report queries such as
 * GetWrittenSpanAndTranslationIdsForReport and MarkTextChanges filter on those flags, so they give
 * meaningful results only after Validate. The static span-change delegate must be set through
 * SetDatabaseDelegates before Validate meets a base-language group whose text changed in a full
 * update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace SingleFeeder
{
	public class BookTranslationWrapper
	{
		/// <summary>
		/// Given a proposed new text, a span id and a language code, returns whether the change may
		/// be applied; Validate marks a base-language group as BadTextChange when it returns false.
		/// </summary>
		public delegate bool IsSpanChangeAllowedDelegate(string newSpan, int spanId, string langShort);

		public string ReportPath { get; set; }
		public string OriginalPath { get; set; }
		public TranslationImportReportCategory? ReportMode { get; set; }
		public string SourceLanguageShort { get; set; }
		public string TargetLanguageShort { get; set; }
		/// <summary>
		/// Written only by GetTranslationIdsToShow, and only when one of its filter flags is set;
		/// an unfiltered call leaves the previous count in place.
		/// </summary>
		public int TranslationIdCountShownInReport { get; private set; }
		public bool UnknownErrorOutput { get; set; }
		public bool HasErrorsOrWarnings
		{
			get
			{
				SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
				// True as soon as one group carries either flag; with no groups it is false.
				return TranslationGroups.Values.FirstOrDefault(group => group.Error || group.Warning) != null;
			}
		}
		public bool HasReportingIssues
		{
			get
			{
				SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
				return TranslationGroups.Values.FirstOrDefault(group => group.ShowInReport) != null;
			}
		}
		public bool HasTextChangesToReport
		{
			get
			{
				SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
				return TranslationGroups.Values.FirstOrDefault(group => group.HasTextChangesToReport) != null;
			}
		}

		/// <summary>
		/// Inverts the grouping into translation set id to span key. Example: group 7 with ids
		/// [101,102] and group 9 with [103] give {101:7, 102:7, 103:9}. Dictionary.Add throws if
		/// one id appears in two groups, so ids must be unique across groups.
		/// </summary>
		public Dictionary<int, int> SourceSpanIds
		{
			get
			{
				SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
				Dictionary<int, int> dict = new Dictionary<int, int>();
				foreach (KeyValuePair<int, TranslationGroupEqSpan> pair in TranslationGroups)
				{
					TranslationGroupEqSpan group = pair.Value;
					int spanId = pair.Key;
					foreach (int id in group.TranslationSetIds)
					{
						dict.Add(id, spanId);
					}
				}
				return dict;
			}
		}
		/// <summary>
		/// True only when source and target are the same and both equal the base language.
		/// </summary>
		public bool IsMainLanguageToItself
		{
			get
			{
				SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
				return SourceLanguageShort == TargetLanguageShort && SourceLanguageShort == SFSpan.GetBaseLanguageShort();
			}
		}
		public bool ExactFormatting { get; private set; }
		public bool TargetReplaceSpacesAndVariables { get; private set; }
		public List<TranslationDataError> TranslationDataErrors { get; private set; }


		/// <summary>
		/// Static, so one delegate serves every wrapper instance.
		/// </summary>
		private static IsSpanChangeAllowedDelegate isSpanChangeAllowedDelegate;
		public static void SetDatabaseDelegates(IsSpanChangeAllowedDelegate isSpanChangeAllowedDelegate)
		{
			SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
			BookTranslationWrapper.isSpanChangeAllowedDelegate = isSpanChangeAllowedDelegate;
		}

		public Dictionary<int, TranslationGroupEqSpan> TranslationGroups { get; private set; }
		
		/// <summary>
		/// Dictionary.Add throws on a duplicate span id; since Parent is set after the add, a
		/// failed add leaves the group's Parent unchanged.
		/// </summary>
		public void AddTranslationGroup(int spanId, TranslationGroupEqSpan group)
		{
			SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
			TranslationGroups.Add(spanId, group);
			group.Parent = this;
		}


		public BookTranslationWrapper(string sourceLanguageShort, string targetLanguageShort, bool exactFormatting, bool targetReplaceSpacesAndVariables)
		{
			SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
			TranslationDataErrors = new List<TranslationDataError>();
			TranslationGroups = new Dictionary<int, TranslationGroupEqSpan>();
			SourceLanguageShort = sourceLanguageShort;
			TargetLanguageShort = targetLanguageShort;
			ExactFormatting = exactFormatting;
			TargetReplaceSpacesAndVariables = targetReplaceSpacesAndVariables;
		}

		/// <summary>
		/// Keeps groups passing CanOutput for the given filters, flattens their ids and removes
		/// duplicates that appear in several groups.
		/// </summary>
		public List<int> GetTranslationIdsToShow(bool includeExisting, bool errorsAndWarningsOnly = false, bool reportingOnly = false)
		{
			List<int> list;

			SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
			list = TranslationGroups.Values.
				Where(group => group.CanOutput(errorsAndWarningsOnly, reportingOnly)).
				SelectMany(group => group.GetTranslationIdsToShow(includeExisting)).
				Distinct().
				ToList();

			if (errorsAndWarningsOnly || reportingOnly)
				TranslationIdCountShownInReport = list.Count;

			return list;
		}
		public bool HasUntranslatedVariableValues()
		{
			SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
			// Null Variables or Values lists count as having nothing untranslated; a single value
			// without a TranslationPartner makes the result true.
			return TranslationGroups.Values.Any(group => group.Variables != null && group.Variables.Any(v => v.Values != null && v.Values.Any(val => val.TranslationPartner == null)));
		}
		public List<int> GetNewTranslationIdsWhereTargetSpanNotExisting()
		{
			SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
			// A TargetSpanId of zero or less marks a group with no existing target span.
			return TranslationGroups.Values.
				Where(group => group.TargetSpanId <= 0).
				SelectMany(group => group.GetNewTranslationIds()).
				Distinct().
				ToList();
		}		public List<int> GetNewTranslationIds()
		{
			// Same as above but over all groups, whether or not a target span exists.
			return TranslationGroups.Values.
				SelectMany(group => group.GetNewTranslationIds()).
				Distinct().
				ToList();
		}


		public SentenceWrapper GetSourceSentence(int translationId)
		{
			SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
			TranslationGroupEqBounds group = GetSourceGroup(translationId);
			// Returns null when no sentence group holds the id as a source sentence.
			return group == null ? null : group.SourceSentences[translationId];
		}		public TranslationGroupEqBounds GetSourceGroup(int translationId)
		{
			SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
			// Linear search; if an id appears in several sentence groups, the first one in
			// dictionary enumeration order wins.
			foreach (TranslationGroupEqSpan grSpan in TranslationGroups.Values)
			{
				foreach (TranslationGroupEqBounds grBound in grSpan.SentenceGroups)
				{
					if (grBound.SourceSentences.ContainsKey(translationId))
						return grBound;
				}
			}
			return null;
		}
		public List<SentenceWrapper> GetUnsavedTargetSentences()
		{
			SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
			// Groups flagged Error are skipped; groups with only a Warning still contribute their
			// unsaved sentences.
			return TranslationGroups.Values.
				Where(group => !group.Error).
				SelectMany(group => group.GetUnsavedTargetSentences()).
				ToList();
		}



		public void ClearCache()
		{
			SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
			foreach (TranslationGroupEqSpan group in TranslationGroups.Values)
				group.ClearCache();
		}
		public void DisableImportOfFullyTranslatedGroups()
		{
			SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
			foreach (TranslationGroupEqSpan group in TranslationGroups.Values)
				group.DisableImportOfFullyTranslatedGroups();
		}		public void PrepareForNewTargetSpans()
		{
			SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
			// Removes the missing-target-style marking in every group.
			foreach (TranslationGroupEqSpan group in TranslationGroups.Values)
				group.UnmarkMissingTargetStyles();
		}
		
		public bool AutoApplyChanges()
		{
			SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
			bool bSpacesUpdated = false;
			foreach (KeyValuePair<int, TranslationGroupEqSpan> pair in TranslationGroups)
			{
				TranslationGroupEqSpan group = pair.Value;
				// The |= operator (not ||) makes every group run AutoApplyChanges even after one
				// has returned true.
				bSpacesUpdated |= group.AutoApplyChanges();
			}
			return bSpacesUpdated;
		}
		
		public void Validate(bool isFullUpdate, List<int> blockedSpanIds)
		{
			List<TranslationDataError> foundErrors;
			IEnumerable<TranslationDataError> errorsOfGroup;

			SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
			foundErrors = new List<TranslationDataError>();
			foreach (TranslationGroupEqSpan group in TranslationGroups.Values)
			{
				// Groups already in error keep their existing Status and are not re-examined;
				// their entries stay in TranslationDataErrors.
				if (!group.Error)
				{


					// A changed text means a span change in a full update and a style check
					// trigger otherwise; the two flags are never both true.
					bool spanChanged = isFullUpdate && group.TextHasChanged;
					bool wrongTargetStyle = !isFullUpdate && group.TextHasChanged;


					// The delegate is consulted only for base-language targets, and only when the
					// text changed in a full update.
					if (group.TargetLanguage == SFSpan.GetBaseLanguageShort() && spanChanged && !isSpanChangeAllowedDelegate(group.UpdateTargetText, group.TargetSpanId, group.TargetLanguage))
					{
						group.Error = true;
						group.Status = TranslationReadInStatus.BadTextChange;
					}
					else if (spanChanged && blockedSpanIds.Contains(group.TargetSpanId))
					{
						// A changed span whose target id is in blockedSpanIds is refused as
						// already translated.
						group.Error = true;
						group.Status = TranslationReadInStatus.AlreadyTranslated;
					}
					else
					{
						bool wrongTargetStyleGroup = false;
						bool wrongSourceStyleGroup = false;
						bool missingStylesGroup = false;
						bool autoTranslated = false;
						bool badImageTranslation = false;
						bool badFieldTranslation = false;
						bool badXRefTranslation = false;
						bool badVariableTranslation = false;
						bool elementBoundsError = false;
						bool tagSimplification = false;
						bool unknownFallback = false;

						// Each flag is OR-ed over all sentence groups, so one offending sentence
						// anywhere in the span group sets it.
						foreach (TranslationGroupEqBounds boundsGroup in group.SentenceGroups)
						{
							wrongSourceStyleGroup |= boundsGroup.TargetSentences.Values.FirstOrDefault(sentence => sentence.StyleSetId > 0 && sentence.IsUserTranslated) != null;
							wrongTargetStyleGroup |= boundsGroup.TargetSentences.Values.FirstOrDefault(sentence => sentence.StyleSetId <= 0 && sentence.IsUserTranslated) != null;
							missingStylesGroup |= boundsGroup.TargetSentences.Values.FirstOrDefault(sentence => sentence.TargetStylesMissing && sentence.IsUserTranslated) != null;
							autoTranslated |= boundsGroup.TargetSentences.Values.FirstOrDefault(sentence => sentence.TargetStylesMissing && sentence.IsAutoGenerated) != null;
							badImageTranslation |= boundsGroup.TargetSentences.Values.FirstOrDefault(sentence => sentence.BadImageTranslation) != null;
							badFieldTranslation |= boundsGroup.TargetSentences.Values.FirstOrDefault(sentence => sentence.BadFieldTranslation) != null;
							badXRefTranslation |= boundsGroup.TargetSentences.Values.FirstOrDefault(sentence => sentence.BadXRefTranslation) != null;
							badVariableTranslation |= boundsGroup.TargetSentences.Values.FirstOrDefault(sentence => sentence.BadVariableTranslation) != null;


							// errorsOfGroup is a lazy query; it is re-run for each Any call and
							// for AddRange below.
							errorsOfGroup = TranslationDataErrors.Where(error => boundsGroup.TranslationSetIds.Contains(error.TranslationSetId));
							elementBoundsError |= errorsOfGroup.Any(error => error.Type == TranslationDataErrorType.StyleBounds);
							tagSimplification |= errorsOfGroup.Any(error => error.Type == TranslationDataErrorType.Simplification);
							unknownFallback |= errorsOfGroup.Any(error => error.Type == TranslationDataErrorType.UnknownErrorFallback);

							// Except also removes duplicates, so each error object is recorded
							// once even if several sentence groups share its id.
							foundErrors.AddRange(errorsOfGroup.Except(foundErrors));
						}

						//Error
						if ((wrongTargetStyle && wrongTargetStyleGroup))
						{
							// Conditions are checked in priority order and only the first true one
							// applies: errors before warnings, so a group with both a bad image
							// and missing styles ends as a BadImageTranslation error with no
							// warning. The style mismatch needs a text change outside a full
							// update.
							group.Error = true;
							group.Status = TranslationReadInStatus.StyleMismatch;
						}
						else if (badImageTranslation)
						{
							group.Error = true;
							group.Status = TranslationReadInStatus.BadImageTranslation;
						}
						else if (badFieldTranslation)
						{
							group.Error = true;
							group.Status = TranslationReadInStatus.BadFieldTranslation;
						}
						else if (badXRefTranslation)
						{
							group.Error = true;
							group.Status = TranslationReadInStatus.BadXRefTranslation;
						}
						else if (badVariableTranslation)
						{
							group.Error = true;
							group.Status = TranslationReadInStatus.BadVariableTranslation;
						}
						//Warning
						else if (elementBoundsError)
						{
							group.Warning = true;
							group.Status = TranslationReadInStatus.StyleBoundsError;
						}
						else if (tagSimplification)
						{
							group.Warning = true;
							group.Status = TranslationReadInStatus.StyleSimplificationError;
						}
						else if (unknownFallback)
						{
							group.Warning = true;
							group.Status = TranslationReadInStatus.UnknownError;
						}
						else if (missingStylesGroup)
						{
							group.Warning = true;
							group.Status = TranslationReadInStatus.FormatsMissing;
						}
						else if (autoTranslated)
						{
							group.Warning = true;
							group.Status = TranslationReadInStatus.AutoTranslated;
						}
					}
				}
			}




			// Errors tied to groups validated here leave the shared list, so
			// DetectTranslationUnkownError and DetectAutoTranslationError return false for them
			// afterwards, and a second Validate no longer sees them.
			TranslationDataErrors.RemoveAll(error => foundErrors.Contains(error));


		}
		
		public List<int> GetAllTargetSpanIds()
		{
			SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
			// No Distinct here, so two groups sharing a target span yield that id twice.
			return TranslationGroups.Values.
				Where(group => group.TargetSpanId > 0).
				Select(group => group.TargetSpanId).ToList();
		}
		public void GetWrittenSpanAndTranslationIdsForReport(out Dictionary<int, int> sourceTransIdsAndSpanIds, out Dictionary<int, int> targetTransIdsAndSpanIds)
		{
			SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
			sourceTransIdsAndSpanIds = new Dictionary<int, int>();
			targetTransIdsAndSpanIds = new Dictionary<int, int>();
			
			// Only groups with neither Error nor Warning are reported as written.
			foreach (TranslationGroupEqSpan group in TranslationGroups.Values.Where(gr => !gr.Error && !gr.Warning))
			{
				foreach (int tId in group.GetTranslationIdsToShow(true, true))
				{
					// Indexer assignment, so when groups share an id the later group in
					// enumeration order wins; target spans of zero or less are left out.
					sourceTransIdsAndSpanIds[tId] = group.SourceSpanId;
					if (group.TargetSpanId > 0)
						targetTransIdsAndSpanIds[tId] = group.TargetSpanId;
				}
			}
		}
		public void MarkTextChanges()
		{
			SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
			IEnumerable<TranslationGroupEqBounds> dirtyGroups;
			foreach (TranslationGroupEqSpan grSpan in TranslationGroups.Values.Where(gr => !gr.Error && !gr.Warning && gr.TargetSpanId > 0))
			{
				// Lazy query, evaluated once by Count and again by the foreach.
				dirtyGroups = grSpan.SentenceGroups.Where(group => group.IsUserTranslated && group.HasUnsaved);
				if (dirtyGroups.Count() > 0)
				{
					grSpan.ShowInReport = true;
					foreach (TranslationGroupEqBounds dGroup in dirtyGroups)
					{
						// Causes are combined with |=, keeping any reason already set.
						dGroup.CauseOfReport |= ReportingIssuesCategory.WILL_BE_SAVED;
					}
				}
			}
		}
		public void MarkTextLengthVariances(List<int> translationIdsWithTextLengthVariances)
		{
			SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
			IEnumerable<TranslationGroupEqBounds> groups;
			foreach (TranslationGroupEqSpan grSpan in TranslationGroups.Values.Where(gr => gr.Error == false && gr.Warning == false))
			{
				// A sentence group qualifies when at least one of its translation set ids is in
				// the given list.
				groups = grSpan.SentenceGroups.Where(group => group.TranslationSetIds.Intersect(translationIdsWithTextLengthVariances).Count() > 0);
				if (groups.Count() > 0)
				{
					grSpan.ShowInReport = true;
					foreach (TranslationGroupEqBounds dGroup in groups)
					{
						dGroup.CauseOfReport |= ReportingIssuesCategory.TextLengths;
					}
				}
			}
		}

		public void BufferCurrentTargetSimpleSpans()
		{
			SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
			foreach (TranslationGroupEqSpan group in TranslationGroups.Values)
			{
				group.BufferCurrentTargetSimpleSpans();
			}
		}

		public BookTranslationWrapper GetDeepCopyForNextReport()
		{
			SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
			// The new wrapper shares the same TranslationGroups dictionary instance, so group
			// changes through either wrapper show in both, and the groups' Parent still points
			// here. It starts with an empty TranslationDataErrors list, and ReportPath,
			// OriginalPath and ReportMode are not carried over.
			return new BookTranslationWrapper(SourceLanguageShort, TargetLanguageShort, ExactFormatting, TargetReplaceSpacesAndVariables) 
			{
				TranslationGroups = TranslationGroups
			};
		}

		public BookTranslationWrapper GetDeepCopySourceOnly(string targetLangShort)
		{
			SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
			// Unlike the report copy, each group is copied and registered through
			// AddTranslationGroup, so every Parent points to the copy; recorded errors are not
			// copied.
			BookTranslationWrapper deepCopy = new BookTranslationWrapper(SourceLanguageShort, targetLangShort, ExactFormatting, TargetReplaceSpacesAndVariables);

			foreach (KeyValuePair<int, TranslationGroupEqSpan> pair in TranslationGroups)
			{
				deepCopy.AddTranslationGroup(pair.Key, pair.Value.GetDeepCopySourceOnly());
			}

			return deepCopy;
		}

		public void DeepCopySourceToTarget()
		{
			SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
			// Target language becomes the source language before groups copy, so both sides share
			// one language code.
			TargetLanguageShort = SourceLanguageShort;
			foreach (KeyValuePair<int, TranslationGroupEqSpan> pair in TranslationGroups)
			{
				pair.Value.DeepCopySourceToTarget();
				// FinalProcessing runs right after each group's own copy, before the next group is
				// handled.
				pair.Value.FinalProcessing();
			}
		}

		public void CleanUpGroups()
		{
			SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
			foreach (TranslationGroupEqSpan group in TranslationGroups.Values)
			{
				group.CleanUp();
			}
		}

		public void ResetUpdateTextAndError()
		{
			SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
			foreach (TranslationGroupEqSpan group in TranslationGroups.Values)
			{
				group.ResetUpdateTextAndError();
			}
		}
		
		public bool DetectTranslationUnkownError(int translationId)
		{
			SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
			// Matches only the UnknownErrorFallback type for the given id.
			return TranslationDataErrors.Exists(error => error.TranslationSetId == translationId && error.Type == TranslationDataErrorType.UnknownErrorFallback);
		}
		public bool DetectAutoTranslationError(int translationId)
		{
			SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
			// Matches only the AutoTranslation type for the given id.
			return TranslationDataErrors.Exists(error => error.TranslationSetId == translationId && error.Type == TranslationDataErrorType.AutoTranslation);
		}

		public void AddUnknownRowError(int translationId, bool source = true)
		{
			SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
			// The existence check keeps at most one UnknownErrorFallback entry per id added
			// through this method; the IsSource value of a later call is not stored.
			if (!DetectTranslationUnkownError(translationId))
			{
				TranslationDataErrors.Add(new TranslationDataError
											{
												IsSource = source,
												TranslationSetId = translationId,
												Type = TranslationDataErrorType.UnknownErrorFallback
											});
			}
		}
	}
}
