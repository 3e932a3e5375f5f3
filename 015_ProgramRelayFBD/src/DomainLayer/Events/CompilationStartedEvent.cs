using DomainTemplates;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.Events
{
    /// <summary>
    /// Компилятор начал сборку программы: схема разобрана, код элементов еще не собран.
    /// </summary>
    public sealed class CompilationStartedEvent : DomainEventAsync
    {
        public CompilationStartedEvent(Generator logicGenerator)
        {
            LogicGenerator = logicGenerator;
        }

        /// <summary>
        /// Генератор логики, в который собирается программа.
        /// </summary>
        public Generator LogicGenerator { get; }
    }
}
