/*
 * Provides view services: a new ShowVariablesManager on each call, the shared
 * ShowVariableReferencesService instance, and a VariablesPageFactory for a given document and page
 * configs.
 */
using System.Collections.Generic;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.ApplicationLayer.ProjectSession;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Factories;

namespace ProgramRelayFBD.InfrastructureLayer
{
    public sealed class ShowViewServicesProvider : IShowViewServices
    {
        public IShowVariablesManager GetShowVariablesManagerService()
        {
            return new ShowVariablesManager();
        }

        public IVariableReferenceService GetVariableReferenceService()
        {
            return ShowVariableReferencesService.Instance;
        }

        public IVariablePageFactory GetVariablePageFactory(DrawingDocument drawingDocument,
            IEnumerable<VariablesPageConfig> pageConfigs)
        {
            // The page factory gets the same shared reference service that
            // GetVariableReferenceService returns.
            return new VariablesPageFactory(drawingDocument, GetVariableReferenceService(), pageConfigs);
        }
    }
}
