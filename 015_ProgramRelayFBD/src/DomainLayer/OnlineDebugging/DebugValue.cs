/*
 * Value object for one debug value: raw bytes, a stack cell index and a fixed flag. Two instances
 * are equal when every byte, the index and the flag all match. The array is stored as given, so
 * changing it later changes equality. GetValue yields Value alone, and subclasses may yield more.
 */
using System.Collections.Generic;

using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging
{
    public class DebugValue : ValueObject<DebugValue>
    {
        public static DebugValue Empty { get; } = new DebugValue(new byte[4], 0, false);

        public byte[] Value { get; }

        public int StackCellIndex { get; }

        public bool Fixed { get; }

        public DebugValue(byte[] value, int stackCellIndex, bool @fixed)
        {
            Value = value;
            StackCellIndex = stackCellIndex;
            Fixed = @fixed;
        }

        public virtual IEnumerable<byte[]> GetValue()
        {
            yield return Value;
        }

        protected override IEnumerable<object> GetEqualityAttributes()
        {
            foreach (byte singleValue in Value)
            {
                yield return singleValue;
            }

            yield return StackCellIndex;
            yield return Fixed;
        }
    }
}
