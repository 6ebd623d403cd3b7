/*
 * Collects the runs that make up the code part of a Word field, keeping its field characters and
 * its field-code (instruction) elements in separate lists, while Runs holds every run in the order
 * it was added. ToString joins the instruction texts, and UpdateFieldCodes rewrites them as one
 * new run built by the parent field.
 */
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Wordprocessing;

namespace SingleFeeder
{
    class DOCXFieldCodeRange
    {
        public List<DOCXRun> Runs { get; set; }
        private DOCXFieldInfo parent;
        private List<FieldCode> fieldCodes = new List<FieldCode>();
        private List<FieldChar> fieldChars = new List<FieldChar>();
        public DOCXFieldCodeRange(DOCXFieldInfo parent)
        {
            this.parent = parent;
            Runs = new List<DOCXRun>();
        }
        public void Add(FieldChar fieldChar,DOCXRun run)
        {
            fieldChars.Add(fieldChar);
            Runs.Add(run);
        }
        public void Add(FieldCode fieldCode, DOCXRun run)
        {
            fieldCodes.Add(fieldCode);   
            Runs.Add(run);
            HasFieldCodes = true;
        }
        public bool MatchSucceeded { get; set; }
        public bool HasFieldCodes { get; private set; }
        public override string ToString()
        {
            return string.Concat(fieldCodes.Select(fc => fc.Text).ToArray());
        }
        public void UpdateFieldCodes()
        {
            // Runs are chosen by their current XML content, not from the fieldCodes list. With
            // instruction text split over three runs, the second and third are removed from this
            // range, from the parent and from the document, and only the first stays to be
            // replaced.
            var runsWithFieldCodes = Runs.Where(run => run.Run.GetFirstChild<FieldCode>() != null).ToList();
            if (runsWithFieldCodes.Count > 0)
            {
                bool first = true;
                foreach (var run in runsWithFieldCodes)
                {
                    if (!first)
                    {
                        Runs.Remove(run);
                        parent.Runs.Remove(run);
                        run.Run.TryRemove();
                    }
                    else
                        first = false;
                }
                fieldCodes.Clear();
                // The parent builds the replacement run. Its FieldCode becomes the only entry of
                // fieldCodes, so ToString afterwards returns just that text.
                var newFieldCodeRun = parent.AsNewRunWithFieldCode(null);
                fieldCodes.Add(newFieldCodeRun.GetFirstChild<FieldCode>());
                runsWithFieldCodes.First().ReplaceRun(newFieldCodeRun);
                // Marking every field character dirty asks Word to recalculate the field result
                // the next time the document is opened.
                fieldChars.ForEach(fc => fc.Dirty = true);
            }
        }

        /// <summary>
        /// Both outputs are null when the range holds no runs; otherwise they are the first and
        /// last run elements in the order they were added.
        /// </summary>
        public void GetStartAndEnd(out OpenXmlElement start, out OpenXmlElement end)
        {
            var runs = Runs.Select(run => run.Run);
            start = runs.FirstOrDefault();
            end = runs.LastOrDefault();
        }

        public FieldChar GetBeginFieldChar()
        {
            return fieldChars.FirstOrDefault(fc => fc.FieldCharType.HasValue && fc.FieldCharType.Value == FieldCharValues.Begin);
        }
    }
}
