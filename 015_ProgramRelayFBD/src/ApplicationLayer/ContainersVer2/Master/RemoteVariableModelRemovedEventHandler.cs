/*
 * Reacts to a removed remote variable model by detaching that model from the variable it uses as a
 * command.
 */
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References.Master;
using DomainTemplates;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master;

internal class RemoteVariableModelRemovedEventHandler : DomainTemplates.IDomainEventHandler<RemoteVariableModelRemovedEvent> {
    private readonly IVariableManager _variableManager;

    public RemoteVariableModelRemovedEventHandler(IVariableManager variableManager) {
        _variableManager = variableManager;
    }

    public void Handle(RemoteVariableModelRemovedEvent ev) {
        var descriptor = _variableManager.GetVariableDescriptor(ev.Model.VariableAsCommand);
        // A model whose VariableAsCommand resolves to no descriptor needs no cleanup, so the event
        // is ignored.
        if (descriptor == null) {
            return;
        }
        descriptor.RemoveExternalReference(new VariableAsCommandTarget(ev.Model));
    }
}
