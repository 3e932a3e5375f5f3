namespace ProgramRelayFBD.DomainLayer.ContainersVer2.ValueObjects
{
    using System;

    /// <summary>
    /// Число, которое дополняет уникальный идентификатор переменной в контейнере логики
    /// </summary>
    public sealed class VariableUniqueIdModificator
    {
        public int ModificatorValue { get; }

        public Guid VariableUniqueId { get; }

        public VariableUniqueIdModificator(int modificatorValue, Guid variableUniqueId)
        {
            ModificatorValue = modificatorValue;
            VariableUniqueId = variableUniqueId;
        }
    }
}
