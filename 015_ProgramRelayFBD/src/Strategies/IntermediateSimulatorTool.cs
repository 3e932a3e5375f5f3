/*
 * Keeps pending intermediate results sorted by operation time and reports, for each simulation
 * step, the offsets at which they fall. AddResult merges results with equal operation time, and
 * the merged result becomes a control point if either one is. Step yields the offsets of due
 * results from the front of the list and removes each one. It stops at the first result that is
 * not yet due, or right after a control point. zeroPosition marks where Step resumes, and
 * ReorderResults resets it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.Strategies
{
    public sealed class IntermediateSimulatorTool
    {
        List<IntermediateResultBase> results;
        private ITimeSource _sourceTime;
        /// <summary>
        /// -1 means the next Step has to find the start again, skipping results that are already in
        /// the past.
        /// </summary>
        private int zeroPosition = -1;

        internal IntermediateSimulatorTool(ITimeSource sourceTime)
        {
            if (sourceTime == null)
            {
                throw new ArgumentNullException("sourceTime");
            }

            _sourceTime = sourceTime;
            results = new List<IntermediateResultBase>();
        }

        public void AddResult(DateTime date)
        {
            AddResult(new IntermediateResultDate(date, _sourceTime));
        }

        public void AddResult(uint timeInterval, bool isControlPoint = false)
        {
            AddResult(new IntermediateResultInterval(timeInterval, _sourceTime.GetTime(), isControlPoint, _sourceTime));
        }

        public void AddResult(uint timeInterval, uint currentTime, bool isControlPoint = false)
        {
            AddResult(new IntermediateResultInterval(timeInterval, currentTime, isControlPoint, _sourceTime));
        }

        private void AddResult(IntermediateResultBase result)
        {
            // Results count as duplicates when their operation times are equal, so a date result
            // and an interval result can merge.
            IntermediateResultBase existingResult = this.results.Find((item) => item.CompareTo(result) == 0);
            if (existingResult != null)
            {
                if (result.IsControlPoint)
                {
                    existingResult.IsControlPoint = true;
                }

                return;
            }

            this.results.Add(result);
            // Sorting after each insert keeps the list in ascending operation time.
            this.results.Sort();
        }

        internal void ReorderResults()
        {
            results.Sort();
            zeroPosition = -1;
        }

        /// <summary>
        /// Results are removed only while the caller enumerates, so stopping early leaves the rest
        /// pending.
        /// </summary>
        internal IEnumerable<uint> Step(uint timeInterval)
        {
            bool updated = zeroPosition < 0;
            if (updated)
            {
                zeroPosition = 0;
            }

            while (zeroPosition < results.Count)
            {
                var result = results[zeroPosition];
                // Results with negative operation time are skipped only in the first Step after a
                // reset, and the position found is kept for later calls.
                if (updated && result.GetOperationTime() < TimeSpan.Zero)
                {
                    zeroPosition++;
                    continue;
                }

                uint simuationStep;
                if (!result.ExistIntermediateResults(timeInterval, out simuationStep))
                {
                    yield break;
                }

                yield return simuationStep;

                // Remove shifts the next result into the same index, so zeroPosition stays where
                // it is.
                results.Remove(result);

                // A control point ends the step once its offset has been yielded.
                if (result.IsControlPoint)
                {
                    yield break;
                }
            }
        }
    }
}
