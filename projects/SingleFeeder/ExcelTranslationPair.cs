/*
 * Holds one spreadsheet row's source and target cell text, the column each came from, a list of
 * sentence pairs and per-side sentence counts, plus a validity flag. It has no logic of its own:
 * every value is read and written through plain properties, and until set, numbers are 0,
 * references are null and IsValid is false.
 */
using System.Collections.Generic;

namespace SingleFeeder
{
    class ExcelTranslationPair
    {
        int row_;
        int sourceColumn_;
        int targetColumn_;
        string sourceText_;
        string targetText_;
        /// <summary>
        /// Null until a list is assigned through Sentences, so readers must check before iterating.
        /// </summary>
        List<ExcelSentencePair> sentences_;
        int sourceSentencesCount_;
        int targetSentencesCount_;
        /// <summary>
        /// Defaults to false, so a pair counts as invalid until a caller marks it otherwise.
        /// </summary>
        bool isValid_;

        public int Row
        {
            get { return row_; }
            set { row_ = value; }
        }

        public int SourceColumn
        {
            get { return sourceColumn_; }
            set { sourceColumn_ = value; }
        }

        public int TargetColumn
        {
            get { return targetColumn_; }
            set { targetColumn_ = value; }
        }

        public string SourceText
        {
            get { return sourceText_; }
            set { sourceText_ = value; }
        }

        public string TargetText
        {
            get { return targetText_; }
            set { targetText_ = value; }
        }

        public List<ExcelSentencePair> Sentences
        {
            get { return sentences_; }
            set { sentences_ = value; }
        }

        public int SourceSentencesCount
        {
            get { return sourceSentencesCount_; }
            set { sourceSentencesCount_ = value; }
        }

        public int TargetSentencesCount
        {
            get { return targetSentencesCount_; }
            set { targetSentencesCount_ = value; }
        }

        public bool IsValid
        {
            get { return isValid_; }
            set { isValid_ = value; }
        }
    }
}
