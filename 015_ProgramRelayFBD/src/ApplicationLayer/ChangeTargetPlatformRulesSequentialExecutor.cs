using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DomainTemplates;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.Interfaces;
using IEventDispatcher = DomainTemplates.IEventDispatcher;

namespace ProgramRelayFBD.ApplicationLayer
{
    /// <summary>
    /// Реализация <see cref="IChangeTargetPlatformRulesExecutor"/>,
    /// которая выполняет правила последовательно в порядке, заданном в конструкторе.
    /// </summary>
    public class ChangeTargetPlatformRulesSequentialExecutor : IChangeTargetPlatformRulesExecutor
    {
        private readonly List<IChangeTargetPlatformRule> _rules;

        /// <summary>
        /// Экземпляр класса <see cref="ChangeTargetPlatformRulesSequentialExecutor"/>.
        /// </summary>
        /// <param name="rules">Список правил.</param>
        public ChangeTargetPlatformRulesSequentialExecutor(IEnumerable<IChangeTargetPlatformRule> rules)
        {
            // The rules are copied once, so their order and set are fixed at construction.
            _rules = rules.ToList();
        }

        /// <summary>
        /// Выполняет смену целевой платформы
        /// путем последовательного шага по правилам из коллекции.
        /// </summary>
        public Task Execute(DeviceDescription deviceDescription, IEventDispatcher eventDispatcher)
        {
            // Each rule runs synchronously in list order; an exception stops the rest, and the
            // returned task is always already completed.
            foreach (var rule in _rules)
            {
                rule.Run(deviceDescription, eventDispatcher);
            }

            return Task.CompletedTask;
        }
    }
}
