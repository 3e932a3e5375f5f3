/*
 * Carries a change of a local or remote variable's data type over to the diagram. Each Handle
 * finds the variable by id and gathers its reading elements plus its writing element. When the
 * history manager is recording, it records an undoable action. It then retypes those elements and
 * their ports, updates the panel node image, marks the program as needing an update and publishes
 * a message event. Variables that are missing or unnamed are left untouched.
 */
using CommandProcessor;
using DomainTemplates;
using Nevron.Diagram;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Events;
using ProgramRelayFBD.ApplicationLayer.Commands;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.Helper;
using System.Collections.Generic;
using System.Linq;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.VariableTable
{
    /// <summary>  
    ///   Обработчик события смены типа переменной
    /// </summary>
    internal sealed class VariableTypeChangedHandler : IDomainEventHandler<VariableTypeChangedEvent>,
        IDomainEventHandler<RemoteVariableTypeChangedEvent>
    {
        /// <summary>
        ///   Сервис, обновляющий узер контрол соответствующий переменной
        /// </summary>
        private readonly IUpdateVariablePanelNodeService _updateVariablePanelNode;

        private readonly DrawingDocument _drawingDocument;

        private readonly IEventAggregator _eventAggregator;

        private readonly IVariableManager _variableManager;

        private readonly IVariableReferenceService _variableReferenceService;

        /// <summary>
        ///   Конструммруется обработчик события смены типа переменной 
        /// </summary>
        public VariableTypeChangedHandler(DrawingDocument drawingDocument,
            IUpdateVariablePanelNodeService updateVariablePanelNode, IEventAggregator eventAggregator,
            IVariableManager variableManager, IVariableReferenceService variableReferenceService)
        {
            // Only the drawing document is null-checked; the remaining services are stored as
            // given.
            _drawingDocument = drawingDocument ?? throw new System.ArgumentNullException("drawingDocument");
            _updateVariablePanelNode = updateVariablePanelNode;
            _eventAggregator = eventAggregator;
            _variableManager = variableManager;
            _variableReferenceService = variableReferenceService;
        }

        /// <inheritdoc/>
        public void Handle(VariableTypeChangedEvent @event)
        {
            var variable = _variableManager.GetVariables().SingleOrDefault(vi =>
                vi.UniqueId == @event.VariableInfoGuid);

            if (variable == null)
            {
                return;
            }

            // An unnamed variable stops here, so nothing is recorded, retyped or published for it.
            if (string.IsNullOrEmpty(variable.NameVariable))
            {
                return;
            }

            // Example: two reading elements and a null writing element give a list of two, since
            // the null is filtered out.
            var elements = variable.GetReadVariables().Concat(new[] {variable.WritingElement}).Where(item => item != null)
                .ToList();

            // The as cast leaves history null when the document has no HistoryManager service, and
            // the null-conditional test then skips recording.
            var history = _drawingDocument.GetServiceOfType(typeof(HistoryManager)) as HistoryManager;

            if (history?.Recorded == true)
            {
                // The action gets the old and new types, this handler and the reference service,
                // and is recorded before any element is retyped.
                history.Record(new VariableTypeChangedAction(variable, @event.OldValue, @event.NewValue, this,
                    _variableReferenceService));
            }

            if (elements.Count > 0)
            {
                UpdateVariableElementsPortType(elements, variable.AcceptablePortType);

                // Views are refreshed only when some element changed; the panel image and the
                // program flag below are updated either way.
                _drawingDocument.SmartRefreshAllViews();
            }

            _updateVariablePanelNode.UpdateNodeImageByVariable(variable);

            _drawingDocument.SetNeedUpdateProgram();

            // The local event publishes the variable's current type, translated to the message
            // type.
            _eventAggregator.Publish(
                new ProgramRelayFbd.Messages.Events.VariableTypeChangedEvent(
                    VariableTranslator.To(variable.TypeVariable), variable.UniqueId));
        }

        /// <inheritdoc/>
        public void Handle(RemoteVariableTypeChangedEvent @event)
        {
            var variable = _variableManager.GetVariables().OfType<RemoteNetworkVariableInfo>().SingleOrDefault(
                vi =>
                    vi.UniqueId == @event.VariableInfoGuid);

            if (variable == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(variable.NameVariable))
            {
                return;
            }

            var elements = variable.GetReadVariables().Concat(new[] { variable.WritingElement }).Where(item => item != null)
               .ToList();

            // Same recording rule as the local handler, written as a pattern match instead of an
            // as cast.
            if (_drawingDocument.GetServiceOfType(typeof(HistoryManager)) is HistoryManager history && history.Recorded)
            {
                history.Record(new VariableTypeChangedAction(variable, @event.OldValue, @event.NewValue, this,
                    _variableReferenceService));
            }

            if (elements.Count > 0)
            {
                UpdateVariableElementsPortType(elements, variable.AcceptablePortType);

                _drawingDocument.SmartRefreshAllViews();
            }

            _updateVariablePanelNode.UpdateNodeImageByVariable(variable);

            _drawingDocument.SetNeedUpdateProgram();

            // Unlike the local handler, the type comes from the event's NewValue. The device id is
            // read through the variable's model, so VariableModel and DeviceModelInfo must be set.
            _eventAggregator.Publish(new ProgramRelayFbd.Messages.Events.RemoteVariableTypeChangedEvent(
                VariableTranslator.To(@event.NewValue), @event.VariableInfoGuid,
                @event.VariableModelGuid, variable.VariableModel.DeviceModelInfo.UniqueId));
        }

        /// <summary>
        ///   Обновляет тип вершин каждого связанного с переменной элемента
        /// </summary>
        private static void UpdateVariableElementsPortType(IEnumerable<Element> elements, PortDataType variableType)
        {
            foreach (var item in elements)
            {
                // The element gets the new data type first, then each port's line type is set to
                // the full port data type.
                item.OnVariableTypeChanged(variableType.DataType);
                // The foreach casts each port to PortConnection, so a port of any other type
                // throws InvalidCastException.
                foreach (PortConnection port in item.Ports)
                {
                    port.TypeLine = variableType;
                }
            }
        }

    }
}
