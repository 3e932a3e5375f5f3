/*
 * Declares one void call that takes a function Guid, the project document and a usages panel
 * presenter.
 */
using System;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer.ST;

namespace ProgramRelayFBD.ApplicationLayer.ST
{
    public interface IShowCalledProgramElementUsagesService
    {
        void ShowFunctionUsageByUniqueId(Guid functionUId, DrawingDocument projectDocument, IUsagesPanelPresenter usagesPanelPresenter);
    }
}
