/*
 * Reacts to a parameter change on a container element. A change to the mode parameter first
 * retypes the element's port from the new mode value. If that fails, the user sees the error and
 * handling stops. Otherwise the new value goes to the container-change analysis with the device
 * id, container name and save service, and the event is flagged as a pin type change.
 */
using DomainTemplates;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.ContainersVer2.InputOutputDescriptions;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Events;
using System;
using System.Windows.Forms;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    public class ParameterValueChangedHandler : IDomainEventHandler<ParameterValueChangedEvent>
    {
        private readonly Guid _deviceInstanceUId;

        private readonly IAnalyzeContainerChangesService _analyzeContainerChangesService;

        private readonly string _containerName;

        private readonly ISaveContainerStoreModelsService _saveContainerStoreModelsService;

        private readonly IShowingMessage _showingMessage;

        private readonly IDynamicElement _element;

        private readonly InputOutputDescription _inputOutputDescription;

        public ParameterValueChangedHandler(Guid deviceInstanceUId, IAnalyzeContainerChangesService analyzeContainerChangesService,
            string containerName, ISaveContainerStoreModelsService saveContainerStoreModelsService,
            IShowingMessage showingMessage, IDynamicElement element, InputOutputDescription inputOutputDescription)
        {
            _deviceInstanceUId = deviceInstanceUId;
            _analyzeContainerChangesService = analyzeContainerChangesService;
            _containerName = containerName;
            _saveContainerStoreModelsService = saveContainerStoreModelsService;
            _showingMessage = showingMessage;
            _element = element;
            _inputOutputDescription = inputOutputDescription;
        }

        public void Handle(ParameterValueChangedEvent ev)
        {
            // The && short-circuits, so ChangePinType runs only for the mode parameter. Other
            // parameters always reach the analysis and also get IsPinTypeChanged set.
            if (ev.ParameterId == _inputOutputDescription.ModeParamId && !ChangePinType(ev.NewValue.ToString()))
                return;
            _analyzeContainerChangesService.AnalyzeByContainerParameterValue(ev.NewValue.ToString(), ev.ParameterId, _containerName, "M0x06", _deviceInstanceUId, _saveContainerStoreModelsService);
            ev.IsPinTypeChanged = true;
        }

        private bool ChangePinType(string? newValue)
        {
            // A mode value with no type in the parameter map throws here, outside the try, so it
            // propagates to the caller instead of being shown.
            VariableType modeType = _inputOutputDescription.ParameterMap.GetTypeByModeValue(newValue) ?? throw new InvalidOperationException();
            try
            {
                _element.SetPortType(modeType);
            }
            catch (InvalidOperationException ex)
            {
                _showingMessage.ShowMessage(ex.Message, icon: JalmenexSystemImages.Exclamation);
                return false;
            }

            return true;
        }
    }
}
