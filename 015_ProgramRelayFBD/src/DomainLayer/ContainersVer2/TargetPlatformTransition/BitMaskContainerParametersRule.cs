/*
 * Runs as one link in a chain of target-platform change rules. Handle first passes the command to
 * the previous rule, then records an async commit event that does the real work later. When that
 * event runs, it selects the device model's container changes whose container names appear in a
 * fixed name-to-parameter-id table. For each one it loads the target container description and
 * reads the maximum value from the descriptor item that carries that parameter id. If the changed
 * value is larger, it masks the value with that maximum and swaps in a rebuilt changes entry.
 */
using DomainTemplates;
using Jalmenex.DeviceContainersVer2.ValueObjects;
using ProgramRelayFBD.DomainLayer.Commands;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.ContainersVer2.ValueObjects;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.DomainLayer.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.TargetPlatformTransition
{
    /// <summary>
    /// Если контейнер имеет битовую маску, то есть несоответствие битовой маске заменяем на соотвтетствующие значения
    /// </summary>
    internal class BitMaskContainerParametersRule : IExecuteChangeTargetPlatformRuleProcessor
    {
        /// <summary>
        /// Название свойства параметра для проверки на битовую маску
        /// </summary>
        private const string ParameterIdPropertyName = "M0x0d";

        /// <summary>
        /// Свойство, на которое изменяем значение параметра при проверке на битовую маску
        /// </summary>
        private const string MaxValuePropertyName = "M0x08";

        /// <summary>
        /// Модель устройства
        /// </summary>
        private readonly DeviceModel _deviceModel;

        /// <summary>
        /// Репозиторий шаблонов контейнеров
        /// </summary>
        private readonly IContainerTemplateRepository _targetContainerTemplateRepository;

        /// <summary>
        /// Репозиторий описаний устройства
        /// </summary>
        private readonly IDeviceDescriptionRepository _targetDeviceDescriptionRepository;

        /// <summary>
        /// Предыдущий процессор, используемый для выполнения цепочки действий по изменению целевой платформы
        /// </summary>
        private readonly IExecuteChangeTargetPlatformRuleProcessor _previousProcessor;

        /// <summary>
        /// Список параметров для изменения в контейнере
        /// </summary>
        private readonly IReadOnlyDictionary<string, int> _bitMaskContainerParameterIds;

        /// <summary>
        /// The three dependencies must be non-null. The previous processor is optional, and null
        /// ends the chain here. Each table entry pairs a container name with a parameter id; that
        /// id is matched both against the change values and against the descriptor property.
        /// </summary>
        public BitMaskContainerParametersRule(
            DeviceModel deviceModel,
            IContainerTemplateRepository targetContainerTemplateRepository,
            IDeviceDescriptionRepository targetDeviceDescriptionRepository,
            IExecuteChangeTargetPlatformRuleProcessor previousProcessor = null)
        {
            _deviceModel = deviceModel ?? throw new ArgumentNullException(nameof(deviceModel));
            _targetContainerTemplateRepository = targetContainerTemplateRepository ?? throw new ArgumentNullException(nameof(targetContainerTemplateRepository));
            _targetDeviceDescriptionRepository = targetDeviceDescriptionRepository ?? throw new ArgumentNullException(nameof(targetDeviceDescriptionRepository));
            _previousProcessor = previousProcessor;
            _bitMaskContainerParameterIds = new Dictionary<string, int>
            {
                { "AI_N_DAT", 1504768 },
                { "DI_SIMPLE_220V", 1538816 },
                { "DI_SIMPLE", 1300224 },
                { "DI_FAST", 1274368 },
                { "DO_LED", 2089984 },
                { "DO_SIMPLE", 1923072 }
            };
        }

        /// <summary>
        /// Обработчик команды <see cref="ChangeTargetPlatformRuleCommand">изменения целевой платформы</see>
        /// </summary>
        /// <param name="command">Команда изменения целевой платформы</param>
        public async Task Handle(ChangeTargetPlatformRuleCommand command)
        {
            // Earlier rules run first, so their commit events are recorded before this one.
            if (_previousProcessor != null)
            {
                await _previousProcessor.Handle(command);
            }

            // The update is deferred into the event. ContainerDifferences is therefore read when
            // the dispatcher runs the event, not when Handle is called.
            command.EventDispatcher.RecordEvent(new TargetPlatformChangeCommitCreatedAsyncEvent(
                async () =>
                {
                    await UpdateBitMaskParameters();

                    return;
                }));
        }

        /// <summary>
        /// Обновить параметры контейнера, у которых есть битовая маска
        /// </summary>
        private async Task UpdateBitMaskParameters()
        {
            // The array is a snapshot, so the loop can remove and add ContainerDifferences entries
            // while it goes through them.
            var changedContainersWithBitMaskParameters = GetChangedContainersWithBitMaskParameters();

            foreach (var containerDifference in changedContainersWithBitMaskParameters)
            {
                // This indexer cannot miss, because the selection kept only names that are in the
                // table.
                var parameterId = _bitMaskContainerParameterIds[containerDifference.ContainerName];
                // This is null when the change holds no value with this id; the TryParse check
                // below then skips the container.
                var bitMaskParameter = containerDifference.GetValues().FirstOrDefault(item =>
                {
                    return item.ParameterId == parameterId;
                });

                // A target platform with no description for this container yields null, and the
                // container is left unchanged.
                var container = await LoadContainerByName(containerDifference.ContainerName);
                if (container == null)
                {
                    continue;
                }

                var changedDescriptions = container.GetDescriptorsSections().SelectMany(item => item.Children);
                var descriptionItem = changedDescriptions.ToArray().FirstOrDefault(item =>
                {
                    // The descriptor property is a string, so the id is compared in its decimal
                    // text form.
                    return item.GetPropertyValue(ParameterIdPropertyName) == parameterId.ToString();
                });

                // The container is skipped when no descriptor item carries the id or its maximum
                // is not an integer.
                if (descriptionItem == null || !int.TryParse(
                    descriptionItem.GetPropertyValue(MaxValuePropertyName), out var maxValue))
                {
                    continue;
                }

                if (!int.TryParse(bitMaskParameter?.Value, out var bitMaskParameterValue))
                {
                    continue;
                }

                // Values within the maximum are kept as they are; only larger values are masked.
                if (bitMaskParameterValue <= maxValue)
                {
                    continue;
                }

                // Example: value 13 with maximum 7 gives 13 & 7 = 5 (binary 1101 & 0111 = 0101).
                var bitMaskedParameterValue = ApplyBitMask(bitMaskParameterValue, maxValue);

                UpdateParameterValue(bitMaskedParameterValue, bitMaskParameter, containerDifference);
            }
        }

        private ContainerChanges[] GetChangedContainersWithBitMaskParameters()
        {
            return _deviceModel.ContainerDifferences.OfType<ContainerChanges>()
                .Where(item =>
                {
                    return _bitMaskContainerParameterIds.ContainsKey(item.ContainerName);
                }).ToArray();
        }

        /// <summary>
        /// Only a missing container description is turned into null; any other exception propagates
        /// out of the commit event.
        /// </summary>
        private async Task<ContainerDescriptor> LoadContainerByName(string containerName)
        {
            try
            {
                return await _targetContainerTemplateRepository.LoadContainerByNameAsync(
                    containerName, _targetDeviceDescriptionRepository);
            }
            catch (Exceptions.ContainerDescriptionNotFoundException)
            {
                return null;
            }
        }

        /// <summary>
        /// A bitwise AND keeps only the bits set in maxValue. The result is a string because
        /// DescriptionNodeValue stores its value as text.
        /// </summary>
        private static string ApplyBitMask(int value, int maxValue)
        {
            return (value & maxValue).ToString();
        }

        /// <summary>
        /// The change record is replaced rather than edited. The old node is dropped from a copied
        /// value list, and a new node with the same parameter id and property name but the new
        /// value is added. The old ContainerChanges is then removed from the device model and a new
        /// one is added.
        /// </summary>
        private void UpdateParameterValue(
            string newParameterValue,
            DescriptionNodeValue updatingNode,
            ContainerChanges containerChanges)
        {
            var containerValues = containerChanges.GetValues().ToList();

            containerValues.Remove(updatingNode);
            _deviceModel.ContainerDifferences.Remove(containerChanges);

            var updatedParameter = new DescriptionNodeValue(
                updatingNode.ParameterId, updatingNode.PropertyName, newParameterValue);
            containerValues.Add(updatedParameter);

            _deviceModel.ContainerDifferences.Add(new ContainerChanges(containerChanges.ContainerName, containerValues));
        }
    }
}
