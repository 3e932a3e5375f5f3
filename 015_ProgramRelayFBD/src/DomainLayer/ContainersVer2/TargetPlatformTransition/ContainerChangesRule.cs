using DomainTemplates;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.DomainLayer.Commands;
using ProgramRelayFBD.DomainLayer.ContainersVer2.ValueObjects;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.DomainLayer.Interfaces;
using System;
using System.Linq;
using System.Threading.Tasks;



namespace ProgramRelayFBD.DomainLayer.ContainersVer2.TargetPlatformTransition
{
    /// <summary>
    /// Правило при изменении целевой платформы по названию контейнера и его параметрам идет
    /// проверка и замена имен и значений id параметров
    /// </summary>
    public class ContainerChangesRule : IExecuteChangeTargetPlatformRuleProcessor
    {
        /// <summary>
        /// Сервис для проверки измененных параметров
        /// </summary>
        private readonly ISelectMissedChangedParametersService _selectMissedChangedParametersService;

        /// <summary>
        /// Сервис изменения параметров контейнера
        /// </summary>
        private readonly IUpdateContainerParameterChangesService _updateContainerParameterChangesService;

        /// <summary>
        /// Процессор правил реализующий IExecuteChangeTargetPlatformRule
        /// </summary>
        private readonly IExecuteChangeTargetPlatformRuleProcessor _processor;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="selectMissedChangedParametersService">Сервис для проверки измененных параметров</param>
        /// <param name="updateContainerParameterChangesService">Сервис для замены изменений</param>
        /// <param name="processor">Цепочка обработки правил</param>
        public ContainerChangesRule(
            ISelectMissedChangedParametersService selectMissedChangedParametersService,
            IUpdateContainerParameterChangesService updateContainerParameterChangesService,
            IExecuteChangeTargetPlatformRuleProcessor processor = null)
        {
            _selectMissedChangedParametersService = selectMissedChangedParametersService ?? throw new ArgumentNullException(nameof(selectMissedChangedParametersService));
            _updateContainerParameterChangesService = updateContainerParameterChangesService ?? throw new ArgumentNullException(nameof(updateContainerParameterChangesService));
            _processor = processor;
        }

        /// <summary>
        /// Обработчик команды <see cref="ChangeTargetPlatformRuleCommand">изменения целевой платформы</see>
        /// </summary>
        /// <param name="command">Команда изменения целевой платформы</param>
        public async Task Handle(ChangeTargetPlatformRuleCommand command)
        {
            // The earlier rules in the chain run first, so their recorded events come before this
            // one.
            if (_processor != null)
            {
                await _processor.Handle(command);
            }

            // Materialised now so the commit uses the parameters selected at this moment, not a
            // later re-query.
            var missedChangedParameters = _selectMissedChangedParametersService.SelectMissedParameters().ToList();

            // No event is recorded when nothing is missed, so an empty selection leaves the commit
            // unchanged.
            if (missedChangedParameters.Any())
            {
                // The update runs only when the commit event is executed. The container
                // descriptions are read from the command at that time.
                command.EventDispatcher.RecordEvent(new TargetPlatformChangeCommitCreatedEvent(() =>
                    _updateContainerParameterChangesService.UpdateChangedParameters(
                        missedChangedParameters, command.DeviceDescription.DeviceFamily.ContainerDescriptions)));
            }
        }
    }
}
