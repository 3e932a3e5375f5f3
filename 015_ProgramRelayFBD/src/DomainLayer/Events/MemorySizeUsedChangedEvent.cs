using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.Events
{
    /// <summary>
    /// Событие, представляющее изменение текущих значений используемой памяти
    /// </summary>
    public sealed class MemorySizeUsedChangedEvent : DomainEvent
    {
        /// <summary>
        /// Internal constructor: only the domain layer raises this event. Every count and size is a
        /// snapshot taken when the event is raised.
        /// </summary>
        internal MemorySizeUsedChangedEvent(
            int functionalBlockCount, int variableCount,
            int ramSizeUsed, int romSizeUsed, int retainSizeUsed, int? stackSizeUsed)
        {
            FunctionalBlockCount = functionalBlockCount;
            VariableCount = variableCount;
            RamSizeUsed = ramSizeUsed;
            RomSizeUsed = romSizeUsed;
            RetainSizeUsed = retainSizeUsed;
            // The stack size is nullable, so null can mean the stack size was not computed, unlike
            // a computed value of zero. According to the property summary it is based on the
            // worst-case load.
            StackSizeUsed = stackSizeUsed;
        }

        /// <summary>
        /// Возвращает текущее количество FB (functional blocks)
        /// </summary>
        public int FunctionalBlockCount { get; }

        /// <summary>
        /// Возвращает текущее количество переменных
        /// </summary>
        public int VariableCount { get; }

        /// <summary>
        /// Возвращает объем памяти RAM, занятый данными. Единица измерения - байт(ы)
        /// </summary>
        public int RamSizeUsed { get; }

        /// <summary>
        /// Возвращает объем памяти ROM, занятый данными. Единица измерения - байт(ы)
        /// </summary>
        public int RomSizeUsed { get; }

        /// <summary>
        /// Возвращает объем памяти Retain, занятый данными. Единица измерения - байт(ы)
        /// </summary>
        public int RetainSizeUsed { get; }

        /// <summary>
        /// Возвращает объем памяти Stack, занятый функциональными блоками (<see cref="FB"/>).
        /// <remarks>Расчитывается исходя из максимальной нагрузки</remarks>
        /// </summary>
        public int? StackSizeUsed { get; }
    }
}
