using Nevron.Diagram;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Наборы действий, от которых защищены блоки схемы.
    /// </summary>
    internal static class NAbilitiesMaskEx
    {
        /// <summary>
        /// Блок нельзя растягивать, поворачивать и править на месте; двигать, копировать и
        /// удалять можно.
        /// </summary>
        internal const AbilitiesMask Changable = AbilitiesMask.ChangeSize | AbilitiesMask.Rotate | AbilitiesMask.InplaceEdit;
    }
}
