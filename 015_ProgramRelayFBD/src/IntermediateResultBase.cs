/*
 * Base for pending simulation results that are ordered by their operation time relative to a
 * shared time source. Subclasses work out that time and whether the result falls within a step.
 * CompareTo orders by operation time alone, so results with equal times compare as equal, and
 * IntermediateSimulatorTool merges them.
 */
using System;

namespace ProgramRelayFBD
{
    public abstract class IntermediateResultBase : IComparable<IntermediateResultBase>
    {
        protected bool isControlPoint = false;
        protected ITimeSource sourceTime;

        internal bool IsControlPoint 
        {
            get 
            {
                return isControlPoint;
            }
            set 
            {
                isControlPoint = value;
            }
        }

        internal abstract bool ExistIntermediateResults(uint timeStep, out uint time);
        internal abstract TimeSpan GetOperationTime();

        protected IntermediateResultBase(ITimeSource sourceTime)
        {
            this.sourceTime = sourceTime;
        }

        /// <summary>
        /// A null other throws, because its operation time is read without a check.
        /// </summary>
        public int CompareTo(IntermediateResultBase other)
        {
            TimeSpan timeOf = this.GetOperationTime();
            TimeSpan comparedWith = other.GetOperationTime();
            return timeOf.CompareTo(comparedWith);
        }
    }
}
