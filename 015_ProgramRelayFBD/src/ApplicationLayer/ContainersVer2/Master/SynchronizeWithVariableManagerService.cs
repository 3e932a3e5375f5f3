/*
 * Keeps the variable manager in step with remote variable models. Each add path builds a
 * RemoteNetworkVariableInfo and writes its UniqueId back into model.VariableId, and later removals
 * use that link to find the info again. A new variable gets an indexed default name and a
 * name-changed message; a variable from a device template keeps the model's name and no message is
 * published. Removal looks up every info first, rejects the whole batch if any one still has
 * references, and only then removes them.
 */
using System.Linq;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.DomainLayer.VariableDescriptors.VariableReferences.Specifications;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master;

internal sealed class SynchronizeWithVariableManagerService : ISynchronizeWithVariableManagerService
{
    private readonly IVariableManager _variableManager;
    private readonly Guid _projectDocumentUniqueId;
    private readonly CommandProcessor.IEventAggregator _eventAggregator;

    public SynchronizeWithVariableManagerService(IVariableManager variableManager, Guid projectDocumentUniqueId, CommandProcessor.IEventAggregator eventAggregator)
    {
        _variableManager = variableManager;
        _projectDocumentUniqueId = projectDocumentUniqueId;
        _eventAggregator = eventAggregator;
    }

    public void AddNewVariable(RemoteVariableModel model)
    {
        // The name is computed before the new variable is added, so it is only compared with names
        // that already exist.
        var nameVariable = GetIndexedName(_variableManager);

        var variableInfo = new RemoteNetworkVariableInfo(model,
                                                         model.DeviceModelInfo.GetGroupName(),
                                                         _projectDocumentUniqueId)
                           {
                               NameVariable = nameVariable
                           };

        // This back-link is what GetVariableInfoByModel matches on when the variable is later
        // removed.
        model.VariableId = variableInfo.UniqueId;

        _variableManager.Add(variableInfo);
        // The message carries the variable's name and id together with the model's id and the
        // owning device's id.
        _eventAggregator.Publish(new ProgramRelayFbd.Messages.Events.RemoteVariableNameChangedEvent(variableInfo.NameVariable, variableInfo.UniqueId, model.UniqueId, model.DeviceModelInfo.UniqueId));
    }

    public void AddVariableFromDeviceTemplate(RemoteVariableModel model)
    {
        var variableInfo = new RemoteNetworkVariableInfo(model,
                                                         model.DeviceModelInfo.GetGroupName(),
                                                         _projectDocumentUniqueId)
                           {
                               NameVariable = model.Name
                           };

        model.VariableId = variableInfo.UniqueId;

        // Unlike AddNewVariable, this publishes no name-changed message.
        _variableManager.Add(variableInfo);
    }

    public void RemoveVariables(IEnumerable<RemoteVariableModel> models)
    {
        // ToList forces a lookup for every model up front; a model with no matching info throws
        // InvalidOperationException before anything is removed.
        var variables = models.Select(item => GetVariableInfoByModel(item) ?? throw new InvalidOperationException()).ToList();
        //в случае удаления из контейнера, проверяем, не используется ли переменная
        //и если да, кидаем исключение, которое обработает вызывающий метод
        RemoteNetworkVariableInfo? virtualVariableInfo = variables.FirstOrDefault(vi => VariableWithAnyReferenceSpecification.Instance.IsSatisfied(vi));
        if (virtualVariableInfo != null)
        {
            // The message fills the name into a resource format and appends the numbered reference
            // list after an HTML line break.
            throw new DomainLayer.ContainersVer2.Exceptions.VariableHasReferencesException(
                string.Format(Properties.Resources.String577, virtualVariableInfo.NameVariable) +
                "<br/>" + virtualVariableInfo.GetNumericListReferences());
        }

        // Only reached when no variable in the batch has references, so the batch is removed
        // entirely or not at all.
        variables.ForEach(item => _variableManager.Remove(item));
    }

    private RemoteNetworkVariableInfo? GetVariableInfoByModel(Jalmenex.ExternalInterfaces.Interfaces.IRs485VariableInfo model)
    {
        // Linear scan over all variables, matching model.VariableId to UniqueId; returns null when
        // nothing matches.
        return _variableManager.GetVariables()
                               .OfType<RemoteNetworkVariableInfo>()
                               .FirstOrDefault(item => Equals(model.VariableId, item.UniqueId));
    }

    private string GetIndexedName(IVariableManager variableManager)
    {
        var baseName = Properties.Resources.VariableDefaultName;
        // Only non-blank names that begin with the default base name are passed on as the names
        // already taken.
        var names = variableManager.GetVariables()
            .Where(bvi => !string.IsNullOrWhiteSpace(bvi.NameVariable) && bvi.NameVariable.StartsWith(baseName))
                                   .Select(bvi => bvi.NameVariable);

        GetIndexedNameService incrementedNameService = new();
        var newUniqueIndexedName = incrementedNameService.Get(names, baseName);
        return newUniqueIndexedName;
    }
}
