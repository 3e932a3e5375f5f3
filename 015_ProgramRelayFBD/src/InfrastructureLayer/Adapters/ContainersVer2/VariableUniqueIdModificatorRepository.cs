/*
 * Holds modificator values keyed by variable unique id, stored as serialization store models.
 * Store adds one entry and raises a deferred domain event. Deserialize replaces the whole map from
 * a serializer, and GetStoreModels hands the stored models out for saving. The nested Translator
 * converts between the domain value object and the store model in both directions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DomainTemplates;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Events;
using ProgramRelayFBD.DomainLayer.ContainersVer2.ValueObjects;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2;

public class VariableUniqueIdModificatorRepository : IVariableUniqueIdModificatorRepository, IVariableUniqueIdModificatorSerializer
{
    /// <summary>
    /// This field is not readonly because Deserialize swaps in a new dictionary.
    /// </summary>
    private Dictionary<Guid, VariableUniqueIdModificatorStoreModel> _modificatorStoreModels = new();

    public int? GetModificatorByVariableUniqueId(Guid variableUniqueId)
    {
        // Returns null when no modificator was stored for the id.
        if(_modificatorStoreModels.TryGetValue(variableUniqueId, out var value))
            return Translator.From(value).ModificatorValue;
        return null;
    }

    public void Store(VariableUniqueIdModificator variableUniqueIdModificator)
    {
        // Add throws on a duplicate variable id, and the event below is then not raised.
        _modificatorStoreModels.Add(variableUniqueIdModificator.VariableUniqueId, Translator.To(variableUniqueIdModificator));
        DomainEvents.RaiseWithDeferredCreation(() => new VariableUniqueIdModificatorStoredEvent());
    }

    public void Clear()
    {
        // Clearing raises no domain event.
        _modificatorStoreModels.Clear();
    }

    public IEnumerable<int> GetAllModificators()
    {
        // The query is lazy over the live dictionary, so a Store or Clear during enumeration makes
        // it throw InvalidOperationException.
        return _modificatorStoreModels.Values
            .Select(storeModel=>Translator.From(storeModel).ModificatorValue);
    }

    public IEnumerable<VariableUniqueIdModificatorStoreModel> GetStoreModels()
    {
        // Returns the dictionary's live value collection, not a copy; after Deserialize it still
        // refers to the replaced dictionary.
        return _modificatorStoreModels.Values;
    }

    public void Deserialize(IUniqueIdModificatorSerializer serializer)
    {
        // Replaces rather than merges and raises no event; ToDictionary throws if the serialized
        // data repeats a VariableUniqueId.
        _modificatorStoreModels = serializer.Get()
            .ToDictionary(item => item.VariableUniqueId);
    }

    private static class Translator
    {
        public static VariableUniqueIdModificatorStoreModel To(VariableUniqueIdModificator modificator)
        {
            return new VariableUniqueIdModificatorStoreModel(modificator.ModificatorValue,
                modificator.VariableUniqueId);
        }
            
        public static VariableUniqueIdModificator From(VariableUniqueIdModificatorStoreModel storeModel)
        {
            return new VariableUniqueIdModificator(storeModel.ModificatorValue, storeModel.VariableUniqueId);
        }
    }
}
