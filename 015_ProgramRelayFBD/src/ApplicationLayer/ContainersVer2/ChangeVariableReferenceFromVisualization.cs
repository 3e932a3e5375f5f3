/*
 * Handles visualization references to program variables: adding them after checks, loading them in
 * bulk, removing them, changing their path and changing their action. Variables are looked up
 * through the variable manager. When an add is refused, an ImpossibilityOfVariableLinkingEvent is
 * published and nothing is stored. After a bulk load, the retain service recalculates over all
 * variables. After an action change, the user program is marked as needing an update.
 */
using CommandProcessor;
using DomainTemplates;
using Jalmenex.General;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.BoundaryDataObjects;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;
using ProgramRelayFBD.DomainLayer.VariableDescriptors.Specifications;
using ProgramRelayFBD.DomainLayer.VariableDescriptors.VariableReferences.Specifications;
using ProgramRelayFBD.Properties;
using ProgramRelayFbd.Messages.Events;
using System;
using System.Linq;
using DomainTemplates.Specifications;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    public class ChangeVariableReferenceFromVisualization : IChangeVariableReferenceFromVisualization
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly IUpdateUserProgramService _updateUserProgramService;
        private readonly IVariableManager _variableManager;
        private readonly IUpdateVariablesRetainService _updateVariableRetainService;

        /// <summary>
        /// The two update services are required, and null throws ArgumentNullException. The
        /// variable manager and event aggregator are stored as given.
        /// </summary>
        internal ChangeVariableReferenceFromVisualization(IVariableManager variableManager,  IEventAggregator eventAggregator, IUpdateUserProgramService updateUserProgramService, IUpdateVariablesRetainService updateVariableRetainService)
        {
            _variableManager = variableManager;
            _eventAggregator = eventAggregator;
            _updateUserProgramService = updateUserProgramService ?? throw new ArgumentNullException(nameof(updateUserProgramService));
            _updateVariableRetainService = updateVariableRetainService ?? throw new ArgumentNullException(nameof(updateVariableRetainService));
        }

        public void AddReference(Guid variableUId, VariableReferenceFromVisualization reference)
        {
            var variableInfo = _variableManager.GetVariableDescriptor(variableUId) as BaseVariableInfo ?? throw new InvalidOperationException();
            // The prerequisites are checked in order, and the message of the first one that fails
            // decides the outcome. A variable that already has a reference from a container cannot
            // be bound from a visualization.
            var resultOptions = new[]
            {
                (prerequisite: (ISpecification<BaseVariableInfo>) new FromVariableTypeCastSpecification(variableInfo.TypeVariable), impossibilityMessage: default(string)),
                (new NotSpecification<BaseVariableInfo>(new VariableWithReferenceOfTypeSpecification<VariableReferenceFromContainer>()), Resources.BindToVariableWithReferenceFromContainerNotSupported)
            };

            // When every prerequisite holds, FirstOrDefault returns the default tuple, whose
            // message is null, so execution falls through to adding the reference.
            var impossibilityMessage = resultOptions.FirstOrDefault(item => !item.prerequisite.IsSatisfied(variableInfo)).impossibilityMessage;
            if (impossibilityMessage != default)
            {
                _eventAggregator.Publish(new ImpossibilityOfVariableLinkingEvent(reference.TargetUniqueId, variableUId, impossibilityMessage));
                return;

            }
            variableInfo.AddVariableReference(reference);
        }

        public void InitializeReferences(VariablesReferencesData variablesReferencesData)
        {
            // VariablesUniqueId and VariablesReferences are parallel lists matched by index.
            // Grouping by id means a variable listed several times is initialized once, with all
            // of its references together.
            foreach (var uniqueId in variablesReferencesData.VariablesUniqueId
                .Select((key, index) => new { key, value = variablesReferencesData.VariablesReferences[index] })
                .GroupBy(item => item.key)
                .ToDictionary(group => group.Key, group => group.Select(item => item.value)))
            {
                // An id that is unknown, or not a BaseVariableInfo, aborts the loop with
                // InvalidOperationException. Variables handled before it keep their new
                // references.
                var variableInfo = _variableManager.GetVariableDescriptor(uniqueId.Key) as BaseVariableInfo ?? throw new InvalidOperationException();
                variableInfo.InitializeVariableReferences(uniqueId.Value);
            }
            // Retain is updated for every VariableInfo the manager holds, not only for the
            // variables just initialized.
            _updateVariableRetainService.Update(_variableManager.GetVariables().OfType<VariableInfo>());
        }

        public void RemoveReference(Guid variableUId, Guid targetUId)
        {
            var variableInfo = _variableManager.GetVariableDescriptor(variableUId);
            // An unknown variable id is ignored silently.
            variableInfo?.RemoveExternalReference(targetUId);
        }

        public void ChangeReferencePath(string newPath, Guid targetUId)
        {
            // The path is rewritten on every visualization reference, across all variables, whose
            // target equals targetUId.
            _variableManager
                .GetVariables()
                .SelectMany(item => item.GetReferences()).OfType<VariableReferenceFromVisualization>().Where(item => item.EqualsTarget(targetUId))
                .ForEach(item =>
                {
                    item?.SetPath(newPath);
                });
        }

        public void ChangeVariableReferenceAction(Guid variableUniqueId, ReferenceAction newAction, Guid targetUniqueId)
        {
            // A missing variable throws. So does having no matching visualization reference:
            // SingleOrDefault returns null, which is turned into InvalidOperationException. Having
            // more than one matching reference also throws, from SingleOrDefault itself. The
            // program is flagged for update only after the change succeeds.
            var variableInfo = _variableManager.GetVariableDescriptor(variableUniqueId) ?? throw new InvalidOperationException();
            (variableInfo.GetReferences().OfType<VariableReferenceFromVisualization>().SingleOrDefault(item => item.TargetUniqueId == targetUniqueId) ?? throw new InvalidOperationException()).ChangeAction(newAction);
            _updateUserProgramService.SetNeedUpdateProgram();
        }
    }
}
