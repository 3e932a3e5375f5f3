/*
 * Keeps functions in memory as store models keyed by unique id, turning each Function into a
 * snapshot on Store and building a new Function from the stored model on every load. Store
 * dispatches the function's recorded domain events once the model is saved. Deserialize replaces
 * the whole map from a JSON array that may hold only function store models, and Serialize writes
 * the stored models back as indented UTF-8 JSON. AddAsNewFrom imports models from another
 * serializer: models whose modification label is new get fresh ids and, on a case-insensitive name
 * clash, generated names, and every added model's source code is rewritten to follow those
 * renames, with events recorded throughout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Encodings.Web;
using DomainTemplates;
using Jalmenex.ExternalInterfaces.DomainEvents;
using ProgramRelayFBD.ApplicationLayer.ST;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.DomainLayer.ST.Events;
using ProgramRelayFBD.DomainLayer.ValueObjects;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.JsonConverters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.ST;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.ST;
using System.Text.Json;
using System.Text.Unicode;
using StoreModels = ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.ST;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ST;

public sealed class FunctionRepository : IFunctionRepository, IFunctionSerializer
{
    /// <summary>
    /// Keyed by function unique id. Not readonly because Deserialize swaps in a whole new
    /// dictionary instead of filling this one.
    /// </summary>
    private Dictionary<Guid, FunctionStoreModel> _functions;
    private readonly JsonSerializerOptions _jsonSerializerOptions;
    private readonly FirstAvailableProgramElementNameGenerator _nameGenerator;
    private readonly IChangeSourceCodeService _changeSourceCode;

    public FunctionRepository(IChangeSourceCodeService changeSourceCode)
    {
        _changeSourceCode = changeSourceCode;
        _functions = new Dictionary<Guid, FunctionStoreModel>();
        // The encoder allows every Unicode range, so characters in names and source code are not
        // escaped just for being non-ASCII. The registered FunctionElementConverter takes part in
        // every Serialize and Deserialize call.
        _jsonSerializerOptions = new JsonSerializerOptions
        {
            WriteIndented = true,
            Converters = { new FunctionElementConverter(new AesCoder()) },
            Encoder = JavaScriptEncoder.Create(
                new TextEncoderSettings([UnicodeRanges.All]))
        };
        _nameGenerator = new FirstAvailableProgramElementNameGenerator();
    }
        
    public void Store(Function function)
    {
        // An entry with the same id is overwritten. Events are dispatched only after the new model
        // is in the map.
        _functions[function.UniqueId] = To(function.CreateSnapshot());
        DomainEvents.Dispatch(function.GetRecordedEvents());
    }

    public bool Contains(Guid id)
    {
        return _functions.ContainsKey(id);
    }
        
    public bool Contains(Guid id, Guid modificationId)
    {
        // Compares against ModificationLabel, not LastModificationId.
        return _functions.TryGetValue(id, out var function) && function.StoreModel.ModificationLabel == modificationId;
    }

    public bool ContainsByModificationLabel(Guid modificationLabel)
    {
        return _functions.Values.Any(item => item.StoreModel.ModificationLabel == modificationLabel);
    }

    public IEnumerable<Function> LoadAll()
    {
        return _functions.Values.Select(item => new Function(From(item)));
    }
        
    public Function LoadByUniqueId(Guid functionUId)
    {
        // Returns null when the id is unknown.
        return !_functions.TryGetValue(functionUId, out var function) ? null : new Function(From(function));
    }

    public void Clear()
    {
        _functions.Clear();
    }

    public void RemoveById(Guid id)
    {
        _functions.Remove(id);
    }

    public Function LoadByModificationLabel(Guid modificationLabel)
    {
        // SingleOrDefault throws if more than one stored function carries the label, and returns
        // null if none does.
        var item = _functions.Values.SingleOrDefault(item => item.StoreModel.ModificationLabel == modificationLabel);
        return item == null ? null : new Function(From(item));
    }

    public IEnumerable<Function> LoadAllUsages(Guid functionUId)
    {
        // Relies on NestedInvokedFunctions. Entries created by Deserialize or AddAsNewFrom have an
        // empty list, so they are not reported as usages until they are stored again through
        // Store.
        return _functions.Values
            .Where(item => item.NestedInvokedFunctions.Any(f => f == functionUId))
            .Select(item => new Function(From(item)));
    }

    public IEnumerable<Guid> LoadNestedFunctionsByUniqueId(Guid functionUId)
    {
        // Returns the stored collection itself, or an empty sequence for an unknown id.
        return !_functions.TryGetValue(functionUId, out var function) 
            ? Enumerable.Empty<Guid>() 
            : function.NestedInvokedFunctions;
    }

    public void Deserialize(string data)
    {
        // Null or empty input leaves the current map untouched.
        if (string.IsNullOrEmpty(data))
        {
            return;
        }

        var storeModels = 
            JsonSerializer.Deserialize<BaseProgramElementStoreModel[]>(data, _jsonSerializerOptions);
        
        if (storeModels == null)
        {
            return;
        }

        // One non-function element rejects the whole array before the map is replaced, so the
        // existing contents survive the exception.
        if (storeModels.Any(storeModel => storeModel is not StoreModels.FunctionStoreModel))
        {
            throw new InvalidOperationException();
        }
            
        // Replaces the map instead of merging into it. ToDictionary throws on a duplicate
        // FunctionId before the assignment, so the old map is kept in that case. A non-empty
        // password marks the entry as locked.
        _functions = storeModels.OfType<StoreModels.FunctionStoreModel>().ToDictionary(
            item => item.FunctionId,
            item => new FunctionStoreModel
            {
                StoreModel = EnsureThereIsModificationLabel(item), 
                IsLocked = !string.IsNullOrEmpty(item.Password), 
                NestedInvokedFunctions = Array.Empty<Guid>()
            });
    }

    public void AddAsNewFrom(IStProgramElementSerializer serializer, IEventDispatcher eventDispatcher)
    {
        // Materialized once because the models are enumerated several times below.
        var addingStoreModels = serializer.Get<StoreModels.FunctionStoreModel>().ToArray();
        
        // Runs against the map as it was before this import, so only previously stored functions
        // are compared.
        CheckIfFunctionsWereReplaced(addingStoreModels, eventDispatcher);
        
        // Existing names are captured before any incoming model is added.
        var renamedStoreModels = SelectFunctionsByName(addingStoreModels, _functions.Values.Select(item => item.StoreModel.Name).ToArray(), eventDispatcher);
            
        foreach (var storeModel in renamedStoreModels)
        {
            _functions[storeModel.FunctionId] = new FunctionStoreModel
            {
                StoreModel = storeModel, 
                IsLocked = !string.IsNullOrEmpty(storeModel.Password),
                NestedInvokedFunctions = Array.Empty<Guid>()
            };
                
            // Two events are recorded for each added model.
            eventDispatcher.RecordEvent(new ProjectModifiedEvent());
            eventDispatcher.RecordEvent(new FunctionAdded(storeModel.FunctionId));
        }
    }

    public ReadOnlyMemory<byte> Serialize()
    {
        // An empty repository yields empty memory rather than an empty JSON array. Deserialize
        // treats empty input as nothing to load.
        if (_functions.Count == 0)
        {
            return ReadOnlyMemory<byte>.Empty;
        }
            
        // OfType casts each element to the base store model type, which is the element type
        // Deserialize reads back.
        return JsonSerializer.SerializeToUtf8Bytes(_functions.Values.Select(item => item.StoreModel).OfType<BaseProgramElementStoreModel>(), _jsonSerializerOptions);
    }

    public SerializeOnlyResult SerializeOnly(IEnumerable<Guid> functions, IStProgramElementSerializer serializer)
    {
        var unhandled = new List<Guid>();
            
        // A local iterator, so unhandled ids are collected only while the sequence is enumerated.
        // The list is complete only after serializer.Add has walked it.
        IEnumerable<StoreModels.FunctionStoreModel> SerializeOnlyInternal()
        {
            foreach (var functionId in functions)
            {
                if (_functions.TryGetValue(functionId, out var store))
                {
                    yield return store.StoreModel;
                    continue;
                }

                unhandled.Add(functionId);
            }
        }
            
        serializer.Add(SerializeOnlyInternal());

        return new SerializeOnlyResult(unhandled);
    }
        
    /// <summary>
    /// Pairs incoming and stored models by modification label. For example, incoming id A with
    /// label L and stored id B with the same label records FunctionReplaced(A, B). Pairs whose ids
    /// are equal record nothing.
    /// </summary>
    private void CheckIfFunctionsWereReplaced(
        IEnumerable<StoreModels.FunctionStoreModel> addingStoreModels, 
        IEventDispatcher eventDispatcher)
    {
        var existingStoreModels = _functions.Values.Select(item => item.StoreModel);

        foreach (var tuple in addingStoreModels
                     .Join(
                         existingStoreModels, 
                         addingFunction => addingFunction.ModificationLabel, 
                         existedFunction => existedFunction.ModificationLabel, 
                         (addingFunction, existedFunction) => (addingFunction, existedFunction))
                     .Where(pair => pair.addingFunction.FunctionId != pair.existedFunction.FunctionId))
        {
            eventDispatcher.RecordEvent(new FunctionReplaced(tuple.addingFunction.FunctionId, tuple.existedFunction.FunctionId));
        }
    }

    private IEnumerable<StoreModels.FunctionStoreModel> SelectFunctionsByName(
        IReadOnlyList<StoreModels.FunctionStoreModel> addingStoreModels,
        IReadOnlyList<string> existingNames,
        IEventDispatcher eventDispatcher)
    {
        // Ordered pairs of old and new names. They are applied at the end to the source code of
        // every model being added.
        var renamingDictionary = new List<(string OldName, string NewName)>();
        var dictionary = new Dictionary<Guid, StoreModels.FunctionStoreModel>();
        // Clashes are checked case-insensitively, so "Add" and "ADD" count as the same name.
        var existingNamesSet = existingNames.ToHashSet(StringComparer.InvariantCultureIgnoreCase);
            
        // Only incoming models whose label is unknown here are added. Models whose label matches a
        // stored function are never added or updated by this import.
        var storeModelsWithoutExistingFunctions = ExcludeExistingFunctions(addingStoreModels).ToArray();

        // Maps each incoming id either to the id of the stored function with the same label or to
        // a fresh Guid. ToDictionary throws if the incoming set repeats a FunctionId.
        var uniqueIdMapping = GetUniqueIdDictionaryFromRepository(addingStoreModels)
            .Concat(
                storeModelsWithoutExistingFunctions
                    .Select(item => (OldUniqueId: item.FunctionId, NewUniqueId: Guid.NewGuid())))
            .ToDictionary(
                item => item.OldUniqueId,
                item => item.NewUniqueId);

        // Rewrites function-name references in every model in the dictionary, including a model
        // that was itself renamed. The values are copied to an array first because entries are
        // replaced inside the loop.
        void RenameInOtherFunctions(IDictionary<Guid, StoreModels.FunctionStoreModel> storeModels, string oldName, string newName)
        {
            foreach (var storeModel in storeModels.Values.ToArray())
            {
                var newStoreModel = new StoreModels.FunctionStoreModel(storeModel)
                {
                    SourceCode = _changeSourceCode.ChangeFunctionName(storeModel.SourceCode, oldName, newName),
                };

                storeModels[storeModel.FunctionId] = newStoreModel;
            }
        }
            
        // For an incoming model whose label matches a stored function under a different name,
        // records a rename from the incoming name to the stored name. The models being added then
        // call the stored name.
        void SelectExistingRenamedFunctionNames()
        {
            var modificationLabels = _functions.Values
                .Select(item => item.StoreModel.ModificationLabel)
                .ToHashSet();
                
            foreach (var function in addingStoreModels.Where(item => modificationLabels.Contains(item.ModificationLabel)))
            {
                // Single throws if the store holds several functions with this label.
                var existingFunction = _functions.Values.Single(item => item.StoreModel.ModificationLabel == function.ModificationLabel);
                    
                var existingName = existingFunction.StoreModel.Name;
                    
                if (string.Equals(function.Name, existingName, StringComparison.InvariantCultureIgnoreCase))
                {
                    continue;
                }

                renamingDictionary.Add((function.Name, existingName));
                    
                // The event carries the incoming FunctionId, not the stored one.
                eventDispatcher.RecordEvent(new InvokedFromBlockFunctionRenamed(function.FunctionId, function.Name, existingName, null));
            }
        }
        
        foreach (var storeModel in storeModelsWithoutExistingFunctions)
        {
            // Every added model reports its incoming id being replaced by its newly issued id.
            eventDispatcher.RecordEvent(new FunctionReplaced(storeModel.FunctionId, uniqueIdMapping[storeModel.FunctionId]));
            
            if (existingNamesSet.Contains(storeModel.Name))
            {
                // The generator sees both the existing names and every incoming name, so the
                // result clashes with neither. For example, incoming "Add" meets an existing
                // "add": a name absent from both lists is generated.
                var newName = _nameGenerator.Generate(storeModel.Name, existingNames.Concat(addingStoreModels.Select(item => item.Name)));

                // The copy gets the new id, the new name and source code already rewritten for its
                // own rename.
                var newStoreModel = new StoreModels.FunctionStoreModel(storeModel)
                {
                    FunctionId = uniqueIdMapping[storeModel.FunctionId],
                    SourceCode = _changeSourceCode.ChangeFunctionName(storeModel.SourceCode, storeModel.Name, newName),
                    Name = newName
                };
                    
                dictionary[newStoreModel.FunctionId] = newStoreModel;

                renamingDictionary.Add((storeModel.Name, newName));
                    
                eventDispatcher.RecordEvent(new InvokedFromBlockFunctionRenamed(newStoreModel.FunctionId, storeModel.Name, newName, null));
                    
                continue;
            }

            // No clash, so only the id changes.
            var uniqueIdStoreModel = new StoreModels.FunctionStoreModel(storeModel)
            {
                FunctionId = uniqueIdMapping[storeModel.FunctionId]
            };
                
            dictionary[uniqueIdStoreModel.FunctionId] = uniqueIdStoreModel;
        }

        // Must run after the loop so its renames come after the clash renames. All pairs are then
        // applied to the complete dictionary.
        SelectExistingRenamedFunctionNames();

        // Each pair is a full pass over all models to be added, in the order the renames were
        // recorded.
        foreach (var (oldName, newName) in renamingDictionary)
        {
            RenameInOtherFunctions(dictionary, oldName, newName);
        }

        return dictionary.Values;
    }

    /// <summary>
    /// Yields an old-to-stored id pair only for incoming models whose label already exists.
    /// SingleOrDefault throws when the store holds that label more than once.
    /// </summary>
    private IEnumerable<(Guid OldUniqueId, Guid NewUniqueId)> GetUniqueIdDictionaryFromRepository(IEnumerable<StoreModels.FunctionStoreModel> addingStoreModels)
    {
        foreach (var storeModel in addingStoreModels)
        {
            var equivalent = _functions.Values.SingleOrDefault(item => item.StoreModel.ModificationLabel == storeModel.ModificationLabel);
                
            if (equivalent == null)
            {
                continue;
            }

            yield return (storeModel.FunctionId, equivalent.StoreModel.FunctionId);
        }
    }
        
    private IEnumerable<StoreModels.FunctionStoreModel> ExcludeExistingFunctions(IEnumerable<StoreModels.FunctionStoreModel> addingStoreModels)
    {
        // A set of stored labels, so each incoming model is checked with one lookup.
        var modificationLabels = _functions.Values.Select(item => item.StoreModel.ModificationLabel).ToHashSet();

        return addingStoreModels.Where(item => !modificationLabels.Contains(item.ModificationLabel));
    }

    /// <summary>
    /// Flattens the snapshot into parallel input arrays, with data types stored as their integer
    /// values. The lock flag and nested functions go only to the wrapper, not to the serialized
    /// model.
    /// </summary>
    private static FunctionStoreModel To(FunctionSnapshot snapshot)
    {
        return new FunctionStoreModel
        {
            StoreModel = new StoreModels.FunctionStoreModel
            {
                FunctionId = snapshot.Id,
                InputNames = snapshot.Inputs.Select(item => item.Name).ToArray(),
                InputDataTypes = snapshot.Inputs.Select(item => (int)item.DataType).ToArray(),
                InputArrayRanges = snapshot.Inputs.Select(item => Translator.To(item.ArrayRanges)).ToArray(),
                OutputDataType = (int)snapshot.Output.DataType,
                OutputArrayRanges = Translator.To(snapshot.Output.ArrayRanges),
                Name = snapshot.Name,
                SourceCode = snapshot.SourceCode,
                LastModificationId = snapshot.ApiModificationId,
                ModificationLabel = snapshot.ModificationLabel,
                CreationDateTime = snapshot.CreationDateTime,
                Password = snapshot.Password.Value
            },
            IsLocked = snapshot.IsLocked,
            NestedInvokedFunctions = snapshot.NestedInvokedFunctions
        };
    }
        
    /// <summary>
    /// Rebuilds the snapshot from the parallel arrays. A missing nested-function list becomes
    /// empty.
    /// </summary>
    private static FunctionSnapshot From(FunctionStoreModel m)
    {
        // For compatibility
        Guid GetModificationLabel(StoreModels.FunctionStoreModel storeModel)
        {
            // A model with a default label gets a new random label on every load. Two loads of the
            // same unlabeled entry therefore report different labels until it is stored again.
            if (storeModel.ModificationLabel != default)
            {
                return storeModel.ModificationLabel;
            }

            return Guid.NewGuid();
        }
        
        var inputSnapshots = CreateInputSnapshots(m).ToArray();

        var output = CreateFunctionOutputSnapshot(m);

        return new FunctionSnapshot(
            m.StoreModel.FunctionId,
            inputSnapshots,
            output,
            m.StoreModel.Name,
            m.StoreModel.SourceCode,
            m.StoreModel.LastModificationId,
            GetModificationLabel(m.StoreModel), // Backwards compatibility
            m.NestedInvokedFunctions ?? Array.Empty<Guid>(),
            m.StoreModel.CreationDateTime,
            new Password(m.StoreModel.Password),
            m.IsLocked);
    }

    private static FunctionOutputSnapshot CreateFunctionOutputSnapshot(FunctionStoreModel m)
    {
        // A null range array becomes an empty range list.
        var responseOutputDataType = Translator.FromDataType(m.StoreModel.OutputDataType);

        var responseOutputArrayRanges = m.StoreModel.OutputArrayRanges != null 
            ? Translator.From(m.StoreModel.OutputArrayRanges).ToArray() 
            : Array.Empty<ArrayRange>();
            
        return new FunctionOutputSnapshot(responseOutputDataType, responseOutputArrayRanges);
    }

    private static IEnumerable<InputSnapshot> CreateInputSnapshots(FunctionStoreModel m)
    {
        // The input count comes from InputNames alone. InputDataTypes, and InputArrayRanges when
        // it is present, must have at least that many entries or indexing throws.
        return Enumerable.Range(0, m.StoreModel.InputNames.Length)
            .Select(i =>
            {
                var inputArrayRanges = m.StoreModel.InputArrayRanges != null
                    ? Translator.From(m.StoreModel.InputArrayRanges[i]).ToArray()
                    : Array.Empty<ArrayRange>();
                
                return new InputSnapshot(
                    m.StoreModel.InputNames[i],
                    Translator.FromDataType(m.StoreModel.InputDataTypes[i]),
                    inputArrayRanges);
            });
    }

    /// <summary>
    /// Returns the same instance when a label is present. Otherwise it returns a copy with a new
    /// random label.
    /// </summary>
    internal static StoreModels.FunctionStoreModel EnsureThereIsModificationLabel(StoreModels.FunctionStoreModel storeModel)
    {
        if (storeModel.ModificationLabel != Guid.Empty)
        {
            return storeModel;
        }
            
        return new StoreModels.FunctionStoreModel(storeModel) { ModificationLabel = Guid.NewGuid() };
    }

    /// <summary>
    /// Pairs the serialized model with the lock flag and the invoked-function ids. Serialize writes
    /// only StoreModel, so the other two members are not persisted.
    /// </summary>
    private sealed class FunctionStoreModel
    {
        public StoreModels.FunctionStoreModel StoreModel { get; init; }

        public bool IsLocked { get; init; }

        public IReadOnlyCollection<Guid> NestedInvokedFunctions { get; init; }
    }
}
