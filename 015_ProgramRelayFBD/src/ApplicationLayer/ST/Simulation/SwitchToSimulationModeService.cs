/*
 * Switches the editor to simulation mode for an ST function or function block given its id. Each
 * method first opens the called program element for editing, with default text selection data, and
 * then asks the main presenter to switch the tab for that same id to simulation mode. The edit
 * call comes first, so the element is opened before its tab is switched.
 */
using Ninject;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.DomainLayer.ST;
using System;

namespace ProgramRelayFBD.ApplicationLayer.ST.Simulation
{
    internal sealed class SwitchToSimulationModeService : ISwitchToSimulationModeService
    {
        readonly IEditCalledProgramElementService _editCalledProgramElementService;
        readonly IMainPresenter _mainPresenter;

        public SwitchToSimulationModeService(
        IEditCalledProgramElementService editCalledProgramElementService,
            IMainPresenter mainPresenter)
        {
            _editCalledProgramElementService = editCalledProgramElementService;
            _mainPresenter = mainPresenter;
        }

        public void SwitchFunctionToSimulationMode(Guid functionId)
        {
            // Default TextSelectionData is passed because no particular text position is
            // requested.
            _editCalledProgramElementService.EditByFunctionId(functionId, default(TextSelectionData));
            _mainPresenter.SwitchTabToSimulationModeByCalledProgramElementId(functionId);
        }

        public void SwitchFunctionBlockToSimulationMode(Guid functionBlockId)
        {
            // Same sequence as for functions, but the element is opened by function block id.
            _editCalledProgramElementService.EditByFunctionBlockId(functionBlockId, default(TextSelectionData));
            _mainPresenter.SwitchTabToSimulationModeByCalledProgramElementId(functionBlockId);
        }
    }
}
