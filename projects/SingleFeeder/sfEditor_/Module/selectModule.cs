using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using Telerik.Windows.Controls;
using Telerik.Windows.Documents;
using Telerik.Windows.Documents.DocumentStructure;
using Telerik.Windows.Documents.FormatProviders;
using Telerik.Windows.Documents.Layout;
using Telerik.Windows.Documents.Model;

using DocumentFormat.OpenXml.Packaging;

namespace sfEditor_.Module
{
    /// <summary>
    /// Extension helpers on RadDocument for locating annotation range starts relative to the
    /// current selection or caret.
    /// </summary>
    public static class selectModule
    {
        /// <summary>
        /// Collects range starts of type T whose inline boxes lie in the selection; returns an
        /// empty list when nothing of type T is selected.
        /// </summary>
        public static List<T> GetSelectedAnnotationRangeStarts<T>(this RadDocument document) where T : AnnotationRangeStart
        {
            List<T> result = new List<T>();

            foreach (InlineLayoutBox box in document.Selection.GetSelectedBoxes())
            {
                T sourceContent = box.AssociatedInline as T;
                if (sourceContent != null)
                {
                    result.Add(sourceContent);
                }
            }

            return result;
        }

        /// <summary>
        /// Searches for previous AnnotationRangeStarts element to the caret position or
        /// to the start point of the current selection.
        /// </summary>
        /// <typeparam name="T">Type of the found annotation range start</typeparam>
        /// <returns>Last found AnnotationRangeStart</returns>
        public static T GetPreviousAnnotationRangeStart<T>(this RadDocument document) where T : AnnotationRangeStart
        {
            if (!document.Selection.IsEmpty)
            {
                // With a selection, the caret is moved to the start of the last range, so the
                // search begins there and the caret position is changed as a side effect.
                document.CaretPosition.MoveToPosition(document.Selection.Ranges.Last.StartPosition);
            }

            InlineLayoutBox currentInlineLayoutBox = document.CaretPosition.GetCurrentInlineBox();

            // do not stop in markers, stop in annotations
            do
            {
                // Steps back over annotation marker boxes and skips range ends, so the loop only
                // stops on a range start or when none is left.
                currentInlineLayoutBox = (InlineLayoutBox)DocumentStructureCollection.GetPreviousElementOfType(currentInlineLayoutBox, typeof(AnnotationMarkerLayoutBox));
            } while ((currentInlineLayoutBox != null) && !(currentInlineLayoutBox.AssociatedInline is AnnotationRangeStart));

            if (currentInlineLayoutBox == null)
            {
                return null;
            }

            // A range start of another type than T gives null, not the next match of type T.
            return currentInlineLayoutBox.AssociatedInline as T;
        }

        /// <summary>
        /// Searches for next AnnotationRangeStarts element to the caret position or
        /// to the end point of the current selection.
        /// </summary>
        /// <typeparam name="T">Type of the found annotation range start</typeparam>
        /// <returns>Last found AnnotationRangeStart</returns>
        public static T GetNextAnnotationRangeStart<T>(this RadDocument document) where T : AnnotationRangeStart
        {
            if (!document.Selection.IsEmpty)
            {
                // With a selection, the caret moves to the end of the last range, which changes
                // the caret as a side effect.
                document.CaretPosition.MoveToPosition(document.Selection.Ranges.Last.EndPosition);
            }

            InlineLayoutBox currentInlineLayoutBox = document.CaretPosition.GetCurrentInlineBox();
            // Unlike the backward search, the box at the caret is tested first, so a range start
            // right at the caret is returned.
            while ((currentInlineLayoutBox != null) && !(currentInlineLayoutBox.AssociatedInline is AnnotationRangeStart))
            {
                currentInlineLayoutBox = (InlineLayoutBox)DocumentStructureCollection.GetNextElementOfType(currentInlineLayoutBox, typeof(AnnotationMarkerLayoutBox));
            }

            if (currentInlineLayoutBox == null)
            {
                return null;
            }

            T result = currentInlineLayoutBox.AssociatedInline as T;
            if (result == null)
            {
                return null;
            }

            return result;
        }

    }
}
