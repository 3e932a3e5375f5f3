/*
 * Keeps a sorted list of pending intermediate results, either dates or time intervals bound to a
 * time source, and hands out their times step by step. Adding a result equal to an existing one
 * only marks the existing one as a control point when the new one is. Step walks from a cursor
 * that persists between calls. At the start of a tick it skips results whose operation time is
 * negative, then yields each available time and removes that result. It stops at a control point
 * or at a result with nothing available yet.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Nevron.GraphicsCore;
using Nevron.Dom;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using System.Collections;

using ProgramRelayFBD;

using Jalmenex.Compiling;

namespace ProgramRelayFBD
{
    public sealed class IntermediateSimulatorBehavior
    {
        List<IntermediateResultBase> results;

        /// <summary>
        /// -1 means no tick is in progress, and ReorderResults sets it back so the next Step starts
        /// again from the front.
        /// </summary>
        int zeroPosition = -1;

        ITimeSource sourceTime;

        internal IntermediateSimulatorBehavior(ITimeSource sourceTime)
        {
            this.sourceTime = sourceTime;
            this.results = new List<IntermediateResultBase>();
        }

        public void AddResult(DateTime date)
        {
            AddResult(new IntermediateResultDate(date, this.sourceTime));
        }
        public void AddResult(uint timeInterval, bool isControlPoint = false)
        {
            AddResult(new IntermediateResultInterval(timeInterval, sourceTime.GetTime(), isControlPoint,sourceTime));
        }
       
        public void AddResult(uint timeInterval, uint currentTime, bool isControlPoint = false)
        {
            AddResult(new IntermediateResultInterval(timeInterval, currentTime, isControlPoint, sourceTime));
        }
        private void AddResult(IntermediateResultBase result)
        {
            IntermediateResultBase existingResult = results.Find(delegate(IntermediateResultBase item) { return item.CompareTo(result)==0; });
          
          if (existingResult != null)
          {
              if (result.IsControlPoint)
              {
                  existingResult.IsControlPoint = true;
              }
              return;
          }
          results.Add(result);
          // Sorting after each insert keeps Step's front-to-back walk in CompareTo order.
          results.Sort();
        }

        internal void ReorderResults()
        {
            results.Sort();
            zeroPosition = -1;
        }

        internal IEnumerable<uint> Step(uint timeInterval)
        {
            bool isNewTick = zeroPosition < 0;
            if (isNewTick)
                zeroPosition = 0;
            while (results.Count > zeroPosition)
            {
                IntermediateResultBase result = results[zeroPosition];
                if (isNewTick && result.GetOperationTime() < TimeSpan.Zero)
                    zeroPosition++;
                else
                {
                    uint time;
                    if (!result.ExistIntermediateResults(timeInterval, out time))
                        yield break;

                    yield return time;
                    // Removal shifts the next result into zeroPosition, so the cursor is not
                    // advanced here.
                    results.Remove(result);
                    if (result.IsControlPoint)
                        yield break;
                }
            }
        } 
    }
}
