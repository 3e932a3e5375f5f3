using System.Threading.Tasks;
using DomainTemplates;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.Commands;
using ProgramRelayFBD.DomainLayer.Interfaces;
using IEventDispatcher = DomainTemplates.IEventDispatcher;

namespace ProgramRelayFBD.ApplicationLayer
{
    /// <summary>
    /// Реализация <see cref="IChangeTargetPlatformRulesExecutor"/>,
    /// которая выполняет правила в порядке, заданном внутренней цепочкой обработки.
    /// </summary>
    public class ChangeTargetPlatformRulesChainExecutor : IChangeTargetPlatformRulesExecutor
    {
        private readonly IExecuteChangeTargetPlatformRuleProcessor _processor;

        /// <summary>
        /// Экземпляр класса <see cref="ChangeTargetPlatformRulesChainExecutor"/>.
        /// </summary>
        /// <param name="processor">Обработчик цепочки правил.</param>
        public ChangeTargetPlatformRulesChainExecutor(IExecuteChangeTargetPlatformRuleProcessor processor)
        {
            _processor = processor;
        }

        /// <summary>
        /// Выполняет смену целевой платформы
        /// путем передачи команды обработчику цепочки правил.
        /// </summary>
        public async Task Execute(DeviceDescription deviceDescription, IEventDispatcher eventDispatcher)
        {
            // The device and dispatcher are wrapped in one command so the processor chain decides
            // which rules run and in what order.
            var command = new ChangeTargetPlatformRuleCommand(
                deviceDescription,
                eventDispatcher);

            // Completes when the whole chain has handled the command.
            await _processor.Handle(command);
        }
    }
}
