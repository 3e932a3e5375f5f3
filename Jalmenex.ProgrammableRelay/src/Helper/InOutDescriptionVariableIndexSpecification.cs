/*
 * Checks that no two inputs, and no two outputs, of a device description share a variable index;
 * an input and an output may share one.
 */
using System.Collections.Generic;
using System.Linq;

namespace Jalmenex.ProgrammableRelay.Helper
{
    /// <summary>
    /// A device description whose inputs, and whose outputs, each have an index of their own.
    /// </summary>
    public sealed class InOutDescriptionVariableIndexSpecification
    {
        public static InOutDescriptionVariableIndexSpecification Instance { get; } = new InOutDescriptionVariableIndexSpecification();

        private InOutDescriptionVariableIndexSpecification()
        {
        }

        public bool IsSatisfied(DeviceDescription description)
        {
            return AreDistinct(description.InputDescriptions) && AreDistinct(description.OutputDescriptions);
        }

        private static bool AreDistinct(IReadOnlyCollection<InOutDescription> descriptions)
        {
            // Distinct indexes must match the count of entries: indexes 0, 1, 1 give 2 against 3,
            // so false; an empty list gives 0 against 0, so true.
            return descriptions.Select(item => item.VariableIndex).Distinct().Count() == descriptions.Count;
        }
    }
}
