/*
 * Adds network variable descriptors to the document's variables and registers their models with
 * the matching device from the project settings.
 */
using System;
using ProgramRelayFBD.DomainLayer;
using Jalmenex.ExternalInterfaces.Interfaces;
using System.Linq;

namespace ProgramRelayFBD.ApplicationLayer.VariablesTable
{
    public sealed class DocumentVariablesController : BaseVariablesController
    {
        private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;


        public DocumentVariablesController(IVariableManager documentVariables,
                                            IProjectSettingsModelRepository projectSettingsModelRepo)
            :base(documentVariables)
        {
            _projectSettingsModelRepo = projectSettingsModelRepo ?? throw new ArgumentNullException(nameof(projectSettingsModelRepo));
        }

        internal bool AddVariableModelFromDescriptor(INetworkVariableInfo variableDescriptor)
        {
            // The direct cast throws InvalidCastException when the descriptor is not a
            // BaseVariableInfo.
            var baseVariableInfo = (BaseVariableInfo)variableDescriptor;
            _documentVariables.Add(baseVariableInfo);

            // The device is matched by group name with a case-sensitive ordinal compare; when no
            // device matches, the variable stays added and true is still returned.
            _projectSettingsModelRepo.GetAll().GetAllModelInfos().OfType<IModbusDevice>().
                FirstOrDefault(item => String.Equals(item.GetGroupName(), variableDescriptor.GroupName, StringComparison.Ordinal))?.
                AddVariableModel(variableDescriptor.VariableModel);

            return true;
        }

        }
}
