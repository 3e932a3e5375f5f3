/*
 * Declares one access point for the variable-display services: a show-variables manager, a
 * variable-reference service and a factory for variable pages.
 */
using System.Collections.Generic;
using ProgramRelayFBD.ApplicationLayer.ProjectSession;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;

namespace ProgramRelayFBD.ApplicationLayer.Interfaces
{
    public interface IShowViewServices
    {
        IShowVariablesManager GetShowVariablesManagerService();
        IVariableReferenceService GetVariableReferenceService();
        /// <summary>
        /// Unlike the two parameterless getters, the page factory is requested for a specific
        /// drawing document and set of page configurations.
        /// </summary>
        IVariablePageFactory GetVariablePageFactory(DrawingDocument drawingDocument,
            IEnumerable<VariablesPageConfig> pageConfigs);
    }
}
