/*
 * A variable reference that points at a parameter of a device's container instance. The parameter,
 * and the device instance that owns it, define the target. The name and path generators turn
 * template names and paths into instance-specific ones for GetLinkPoint and GetPath. The bound
 * variable id is assigned and cleared through OnAddedToVariable and OnRemovedFromVariable.
 * GetSnapshot and the snapshot constructor persist and rebuild the reference.
 */
namespace ProgramRelayFBD.DomainLayer.ContainersVer2
{
    using System;
    using Jalmenex.DeviceContainersVer2;
    using Jalmenex.DeviceContainersVer2.ValueObjects;
    using Jalmenex.General;
    using Jalmenex.ProgrammableRelay;
    using Model;

    public sealed class VariableReferenceFromContainerParameter :
    BaseReferenceToVariableDescriptor, IExternalReferenceToVariable
    {
        public Guid DeviceInstanceId { get; }

        /// <summary>
        /// Guid.Empty means the reference is not attached to any variable.
        /// </summary>
        public Guid BindingVariableUniqueId { get; private set; }

        public ParameterThatLinkedWithVariable Parameter { get; private set; }

        private readonly IContainerInstanceNameGenerator _containerInstanceNameGenerator;
        private readonly IContainerInstanceParameterPathGenerator _containerInstancePathGenerator;

        public VariableReferenceFromContainerParameter(ParameterThatLinkedWithVariable parameter,
            Guid deviceInstanceId,
            ReferenceAction referenceAction,
            IContainerInstanceNameGenerator nameGenerator,
            IContainerInstanceParameterPathGenerator pathGenerator)
            : base(ReferenceToDocumentType.ProgrammableRelayVariableBinding, referenceAction)
        {
            // Connect actions are refused here; this constructor accepts only the other reference
            // actions.
            if (referenceAction == ReferenceAction.Connect)
            {
                throw new ArgumentException("referenceAction");
            }
            DeviceInstanceId = deviceInstanceId;
            Parameter = parameter;
            _containerInstanceNameGenerator = nameGenerator;
            _containerInstancePathGenerator = pathGenerator;
        }

        /// <summary>
        /// The parameter is rebuilt through the container repository rather than stored directly in
        /// the snapshot.
        /// </summary>
        public VariableReferenceFromContainerParameter(VariableReferenceFromContainerParameterSnapshot snapshot, IContainerRepository containerRepository, IContainerInstanceNameGenerator generator, IContainerInstanceParameterPathGenerator pathGenerator)
            : base(ReferenceToDocumentType.ProgrammableRelayVariableBinding, snapshot.ReferenceAction)
        {
            Parameter = snapshot.CreateLinkedParameter(containerRepository);
            DeviceInstanceId = snapshot.BindingModelId;
            _containerInstanceNameGenerator = generator;
            _containerInstancePathGenerator = pathGenerator;
        }

        public object GetSnapshot()
        {
            // The parameter is saved only as its id and container name, the form the snapshot
            // constructor needs to rebuild it.
            return new VariableReferenceFromContainerParameterSnapshot(Parameter.ParameterUniqueId,
                Parameter.ContainerName, BindingVariableUniqueId, DeviceInstanceId, ReferenceAction);
        }

        public void ChangeParameterName(string name)
        {
            // ChangeParameterName returns a parameter value, which replaces the stored one.
            Parameter = Parameter.ChangeParameterName(name);
        }

        public override void ClearReference()
        {
            // No state changes here; resetting is left to whoever handles
            // VariableReferenceWasReseted.
            DomainEvents.Raise(new VariableReferenceWasReseted(this));
        }

        public override string GetPath()
        {
            // The template path gets the slot prefix of the owning device when that device has a
            // nonzero modificator.
            return _containerInstancePathGenerator.GetInstancePath(DeviceInstanceId, Parameter.GetFullPath());
        }

        public override bool EqualsTarget(object target)
        {
            var parameter = target as ParameterThatLinkedWithVariable;
            if (parameter == null)
            {
                return false;
            }
            // Only a ParameterThatLinkedWithVariable can match, compared with that type's Equals.
            return Equals(Parameter, parameter);
        }

        public override void MoveTo(IVariableDescriptor variableDescriptor)
        {
            throw new NotSupportedException();
        }

        public override bool CanSetRetain()
        {
            return false;
        }

        public override void OnAddedToVariable(Guid variableUniqueId)
        {
            // Only one binding is allowed: adding again before removal throws, even for the same
            // variable.
            if (!Equals(BindingVariableUniqueId, Guid.Empty))
            {
                throw new InvalidOperationException();   
            }
            BindingVariableUniqueId = variableUniqueId;
        }

        public override void OnRemovedFromVariable(Guid variableuniqueId)
        {
            // Removal must name the variable currently bound; otherwise it throws and the binding
            // is kept.
            if (!Equals(BindingVariableUniqueId, variableuniqueId))
            {
                throw new InvalidOperationException();
            }
            BindingVariableUniqueId = Guid.Empty;
        }

        public LinkPoint GetLinkPoint(IFindNodeIndexService findNodeIndexService, IContainerRepository containerRepository)
        {
            // The node index is found in the container template, while the returned name is the
            // instance name of the owning device's container.
            var containerDescriptor = containerRepository.LoadContainerTemplateByName(Parameter.ContainerName);
            var paramIndex = findNodeIndexService.FindByParameterId(Parameter.ParameterUniqueId.ToString(), containerDescriptor);
            
            return LinkPoint.Create(_containerInstanceNameGenerator.GetContainerName(DeviceInstanceId, Parameter.ContainerName), paramIndex);
        }

        /// <summary>
        /// Explicit implementation that forwards to the inherited ReferenceAction.
        /// </summary>
        ReferenceAction IExternalReferenceToVariable.ReferenceAction => ReferenceAction;
    }
}
