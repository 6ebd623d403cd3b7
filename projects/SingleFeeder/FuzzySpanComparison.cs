/*
 * Finds fuzzy matches among a set of id/text spans on a background thread and keeps only spans
 * that gained partners in Results. JoinFuzzyMatchesAsync wraps the spans, marks those not in the
 * filter list and starts Process. Process sorts the wrappers by length, takes one wrapper per
 * distinct length and runs two passes of SubComparisons over neighbouring length groups. Each pass
 * starts at most threadsParallel subs and blocks on mreSub; every finishing sub starts its
 * successor, and the last one releases the pass. Finished is raised on the worker thread after
 * Results is assigned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace SingleFeeder
{
    /// <summary>
    /// Provides functions for running a comparison for spans.
    /// </summary>
    public class FuzzySpanComparison
    {
        /// <summary>
        /// Caps how many SubComparisons run at once and is also the successor stride: with 10 subs,
        /// 0–3 start first, sub 0 finishing starts 4, and 4 finishing starts 8.
        /// </summary>
        private const int threadsParallel = 4;

        private List<SpanComparisonWrapper> wrappers;
        /// <summary>
        /// One representative wrapper per distinct length (by comparer.LenComparer), taken from the
        /// length-sorted list so that neighbours hold neighbouring lengths.
        /// </summary>
        private List<SpanComparisonWrapper> wrappersByLength;

        private Thread processThread;
        /// <summary>
        /// Blocks the Process thread until the current pass of SubComparisons has finished or been
        /// cancelled.
        /// </summary>
        private ManualResetEvent mreSub = new ManualResetEvent(false);
        private List<SubComparison> subComparisons = new List<SubComparison>();
        /// <summary>
        /// One comparer per instance, so a Cancel only affects this comparison.
        /// </summary>
        private FuzzySpanComparer comparer = new FuzzySpanComparer();
        private static StringLengthSortComparer lengthSortComparer = new StringLengthSortComparer();
        private static StringSortComparer sortComparer = new StringSortComparer();

        private class SubComparison
        {
            public event EventHandler Finished;

            private List<SpanComparisonWrapper> wrappers;
            private Thread processThread;
            private bool filterActive;
            private bool active;
            public FuzzySpanComparer comparer;

            public bool Active
            {
                get { return active; }
                private set { active = value; }
            }

            public SubComparison(SpanComparisonWrapper lengthsA, SpanComparisonWrapper lengthsB, bool filterActive)
            {
                // The working set holds both length groups: each representative plus the wrappers
                // in its LengthRelated list.
                wrappers = JoinWrappers(lengthsA, lengthsB);
                this.filterActive = filterActive;
            }

            public bool ContinueByFilter
            {
                get
                {
                    return CanContinueByFilter(wrappers);
                }
            }

            private bool CanContinueByFilter(List<SpanComparisonWrapper> wrappers)
            {
                // With no filter this is always true. With a filter, the set needs at least one
                // wrapper not marked FilteredOut, so an empty set returns false.
                return !filterActive || wrappers.Any(w => !w.FilteredOut);
            }

            private List<SpanComparisonWrapper> JoinWrappers(SpanComparisonWrapper groupA, SpanComparisonWrapper groupB, bool lengthRelated = true)
            {
                List<SpanComparisonWrapper> list = groupA.GetList();
                list.AddRange(lengthRelated ? groupA.LengthRelated : groupA.SpaceCountRelated);
                list.Add(groupB);
                list.AddRange(lengthRelated ? groupB.LengthRelated : groupB.SpaceCountRelated);
                return list;
            }

            public void Start()
            {
                if (processThread == null)
                {
                    processThread = new Thread(Process);
                    processThread.Name = "FuzzySpanComparer.SubComparison.Process";
                    processThread.Start();
                }
            }

            private void Process()
            {
                Active = true;

                // Reduces the set to one wrapper per space count, then pairs neighbours in two
                // sweeps. With 5 groups, the first loop takes (0,1),(2,3) and the second takes
                // (1,2),(3,4), so each adjacent pair is compared once.
                wrappers = wrappers.Distinct(comparer.SpaceCntComparer).ToList();

                for (int i = 0; i + 1 < wrappers.Count; i += 2)
                {
                    SubProcess(wrappers[i], wrappers[i + 1]);
                }
                for (int i = 1; i + 1 < wrappers.Count; i += 2)
                {
                    SubProcess(wrappers[i], wrappers[i + 1]);
                }

                Active = false;

                // Raised on this sub's own thread, so the parent's SubComparisonFinished can run
                // concurrently for several subs.
                if (Finished != null)
                {
                    Finished(this, EventArgs.Empty);
                }
            }

            private void SubProcess(SpanComparisonWrapper spaceCountA, SpanComparisonWrapper spaceCountB)
            {
                List<SpanComparisonWrapper> list;
                bool lengthRelated = false;
                // The false flag makes JoinWrappers gather SpaceCountRelated instead of
                // LengthRelated.
                list = JoinWrappers(spaceCountA, spaceCountB, lengthRelated);
                if (CanContinueByFilter(list))
                {
                    list.CompareAll(comparer); //Alle Verbindungen herstellen
                }
            }
        }

        /// <summary>
        /// Occurs if the comparison is finished.
        /// </summary>
        public event EventHandler Finished;

        private class StringLengthSortComparer : Comparer<SpanComparisonWrapper>
        {
            public override int Compare(SpanComparisonWrapper x, SpanComparisonWrapper y)
            {
                return x.Len.CompareTo(y.Len);
            }
        }

        private class StringSortComparer : Comparer<SpanComparisonWrapper>
        {
            public override int Compare(SpanComparisonWrapper x, SpanComparisonWrapper y)
            {
                return x.Span.CompareTo(y.Span);
            }
        }

        private bool cancel = false;

        private int subsFinished;

        private bool filterActive = false;

        /// <summary>
        /// Joins the fuzzy matches asynchronous.
        /// </summary>
        /// <param name="spans">The spans.</param>
        public void JoinFuzzyMatchesAsync(Dictionary<int, string> spans, List<int> spanIdsFiltered)
        {
            // Only the first call does anything; once processThread is set, later calls are
            // ignored.
            if (processThread == null)
            {
                wrappers = spans.Select(pair => new SpanComparisonWrapper(pair.Key, pair.Value)).ToList();
                // A null list means no filtering. Otherwise spans whose id is missing stay in the
                // comparison but are marked FilteredOut, and groups made only of such spans are
                // skipped.
                filterActive = spanIdsFiltered != null;
                if (filterActive)
                {
                    foreach (SpanComparisonWrapper w in wrappers.Where(w => !spanIdsFiltered.Contains(w.SpanId)))
                    {
                        w.FilteredOut = true;
                    }
                }

                processThread = new Thread(Process);
                processThread.Name = "FuzzySpanComparison.JoinFuzzyMatches";
                processThread.Start();
            }
        }

        private void Process()
        {
            // The length sort must come first, because Subprocess pairs neighbours in
            // wrappersByLength.
            wrappers.Sort(lengthSortComparer);
            wrappersByLength = wrappers.Distinct(comparer.LenComparer).ToList();
            // The false pass pairs length groups (1,2),(3,4)…, and the true pass pairs
            // (0,1),(2,3)…, so together every adjacent pair is covered. Each call blocks until its
            // pass is released.
            Subprocess(false);
            Subprocess(true);
            // Spans without partners are dropped, and partners and spans are then ordered by their
            // text before the id/text pairs are flattened into Results.
            wrappers.RemoveAll(w => w.Partners.Count == 0);
            wrappers.ForEach(w => w.Partners.Sort(sortComparer));
            wrappers.Sort(sortComparer);

            Results = wrappers.SelectMany(w => w.GetAllIdSpanPairs()).Distinct().ToDictionary();

            if (Finished != null)
            {
                Finished(this, EventArgs.Empty);
            }
        }

        public void Cancel()
        {
            if (!cancel)
            {
                cancel = true;
                // All subs of this instance share this comparer, so the cancel reaches every
                // running comparison. The flag also stops successors from starting and skips any
                // pass not yet begun.
                comparer.SetCancel();
            }
        }

        private void Subprocess(bool comparisonType)
        {
            if (!cancel)
            {
                // The list index of each kept sub is its slot in the successor scheme used by
                // SubComparisonFinished.
                subComparisons.Clear();
                for (int i = comparisonType ? 0 : 1; i + 1 < wrappersByLength.Count; i += 2)
                {
                    SubComparison sub = new SubComparison(wrappersByLength[i], wrappersByLength[i + 1], filterActive);
                    sub.comparer = comparer;
                    if (sub.ContinueByFilter)
                    {
                        sub.Finished += SubComparisonFinished;
                        subComparisons.Add(sub);
                    }
                }
                // Resetting before any sub starts keeps a Set left over from the previous pass
                // from ending this WaitOne early. The counter restarts for the same reason.
                mreSub.Reset();
                subsFinished = 0;
                for (int i = 0; i < subComparisons.Count && i < threadsParallel; i++)
                {
                    subComparisons[i].Start();
                }
                // With no subs nothing would ever call Set, so waiting would block forever.
                if (subComparisons.Count > 0)
                {
                    mreSub.WaitOne();
                }
            }
        }

        private void SubComparisonFinished(object sender, EventArgs e)
        {
            SubComparison subComparison = (SubComparison)sender;
            // The finished sub's slot plus the stride gives the successor it is responsible for
            // starting.
            int nextIndex = subComparisons.IndexOf(subComparison) + threadsParallel;
            int done = Interlocked.Increment(ref subsFinished);
            // Without a successor (or on cancel), the sub can only check whether it was the last
            // to finish; done equals Count only for the final finisher.
            if (!cancel && nextIndex < subComparisons.Count)
            {
                subComparisons[nextIndex].Start();
            }
            else
            {
                // The lock makes the check and Set happen once for concurrent finishers; the last
                // finished sub releases Subprocess.
                lock (this)
                {
                    if (cancel || done == subComparisons.Count)
                    {
                        mreSub.Set();
                    }
                }
            }
        }

        /// <summary>
        /// Gets the results of the comparison as a dictionary. Key is the SpanId. Value is the displayed text.
        /// </summary>
        public Dictionary<int, string> Results { get; private set; }
    }
}
