/*
 * Keeps the variable panel and the diagram in step when a local or remote variable is renamed.
 * Each Handle looks up the variable by unique id in the variable manager and updates its panel
 * node text. It then copies the new name into the Title of matching elements on the active layer,
 * refreshes the views and republishes the rename as a message event. An id with no variable ends
 * the call with no change.
 */
using System.Collections.Generic;
using System.Linq;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.Helper;
using Nevron.Diagram;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Events;
using DomainTemplates;
using CommandProcessor;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.VariableTable
{
    /// <summary>  
    ///   Обработчик события изменения имени переменной
    /// </summary>
    internal sealed class VariableNameChangedHandler :
        IDomainEventHandler<VariableNameChangedEvent>, IDomainEventHandler<RemoteVariableNameChangedEvent>
    {
        /// <summary>
        ///   Сервис, обновляющий узер контрол соответствующий переменной
        /// </summary>
        readonly IUpdateVariablePanelNodeService _updateVariablePanelNode;

        readonly DrawingDocument _projectDocument;

        readonly IEventAggregator _eventAggregator;

        readonly IVariableManager _variableManager;

        /// <summary>
        ///   Конструммруется обработчик события изменения имени переменной 
        /// </summary>
        public VariableNameChangedHandler(IUpdateVariablePanelNodeService updateVariablePanelNode,
            DrawingDocument projectDocument, IEventAggregator eventAggregator, IVariableManager variableManager)
        {
            _updateVariablePanelNode = updateVariablePanelNode;
            // Only the drawing document is null-checked; the other three services are stored as
            // given.
            _projectDocument = projectDocument ?? throw new System.ArgumentNullException("projectDocument");
            _eventAggregator = eventAggregator;
            _variableManager = variableManager;
        }

        /// <inheritdoc/>
        public void Handle(VariableNameChangedEvent @event)
        {
            // SingleOrDefault yields null when no variable has the id and throws if two share it.
            var variable = _variableManager.GetVariables().SingleOrDefault(vi =>
                vi.UniqueId == @event.VariableInfoGuid);

            if (variable == null)
            {
                return;
            }

            _updateVariablePanelNode.UpdateNodeTextByVariable(variable);

            foreach (var item in GetElementsByVariableInfo(variable))
            {
                // Titles are set before the refresh below, so the redrawn views show the new name.
                item.Title = variable.NameVariable;
            }

            _projectDocument.SmartRefreshAllViews();

            // Subscribers get the name and id read back from the variable, not from the incoming
            // event.
            _eventAggregator.Publish(
                new ProgramRelayFbd.Messages.Events.VariableNameChangedEvent(variable.NameVariable, variable.UniqueId));
        }

        /// <inheritdoc/>
        public void Handle(RemoteVariableNameChangedEvent @event)
        {
            // Only remote network variables are searched, so a local variable with this id is
            // ignored here.
            var variable = _variableManager.GetVariables().OfType<RemoteNetworkVariableInfo>().SingleOrDefault(vi =>
                vi.UniqueId == @event.VariableUniqueId);

            if (variable == null)
            {
                return;
            }

            _updateVariablePanelNode.UpdateNodeTextByVariable(variable);

            foreach (var item in GetElementsByVariableInfo(variable))
            {
                item.Title = variable.NameVariable;
            }

            _projectDocument.SmartRefreshAllViews();

            // The device id is read through the variable's model, so VariableModel and its
            // DeviceModelInfo must be set for any remote variable found.
            _eventAggregator.Publish(new ProgramRelayFbd.Messages.Events.RemoteVariableNameChangedEvent(
                variable.NameVariable, variable.UniqueId, @event.VariableModelUniqueId, variable.VariableModel.DeviceModelInfo.UniqueId));
        }

        /// <summary>
        ///   Получает элементы по переменной
        /// </summary>
        private IEnumerable<Element> GetElementsByVariableInfo(BaseVariableInfo variableInfo)
        {
            // Only nodes of the active layer are searched. A node matches when it is a
            // network-reading or variable element and one of its variable descriptors equals the
            // given variable by ==.
            return _projectDocument.ActiveLayer.Nodes.OfType<Element>().Where(item => item is ElementNetReading ||
                item is ElementVariable)
                .Where(item => item is IVariableDescriptorContainer container && container.GetVariableDescriptors()
                    .Any(v => v == variableInfo));
                    
        }
    }
}
