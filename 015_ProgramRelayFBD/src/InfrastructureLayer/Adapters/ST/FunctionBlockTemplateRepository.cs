/*
 * Keeps function block store models in memory, keyed by unique id, and converts them to and from
 * domain FunctionBlock objects and a JSON byte form. Store flattens a domain snapshot into a store
 * model and dispatches the block's recorded events. The Load methods rebuild a fresh FunctionBlock
 * from each stored model on every call. Deserialize replaces the whole dictionary from JSON, and
 * Serialize writes it back. AddAsNewFrom imports blocks from another serializer: it gives each new
 * block a fresh id, renames it on a name clash, and rewrites type names in source code.
 */
using System.Buffers;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Unicode;
using DomainTemplates;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.DomainEvents;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.ST;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.DomainLayer.ST.Events;
using ProgramRelayFBD.DomainLayer.ValueObjects;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.JsonConverters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.ST;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.ST;
using FunctionBlockStoreModelBase = ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.ST.FunctionBlockStoreModel;
using ArrayRange = ProgramRelayFBD.DomainLayer.ST.ArrayRange;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ST;

public sealed class FunctionBlockTemplateRepository : IFunctionBlockRepository, IFunctionBlockSerializer
{
    #region DataStructure

    /// <summary>
    /// Pairs the serialized store model with two values that Serialize does not write. After
    /// Deserialize or AddAsNewFrom, IsLocked is rebuilt from whether a password is present, and
    /// NestedInvokedElements starts empty.
    /// </summary>
    private sealed class FunctionBlockStoreModel
    {
        public FunctionBlockStoreModel() {}

        public FunctionBlockStoreModelBase StoreModel { get; init; } = null!;
        public bool IsLocked { get; init; }

        /// <summary>
        /// Ids of program elements that this block invokes. Only Store fills this list from the
        /// snapshot, so LoadAllUsages finds a caller only if that caller was stored through Store.
        /// </summary>
        public IReadOnlyCollection<Guid> NestedInvokedElements { get; init; } = null!;
    }

    #endregion
    
    /// <summary>
    /// Not readonly because Deserialize swaps in a whole new dictionary instead of filling the
    /// existing one.
    /// </summary>
    private Dictionary<Guid, FunctionBlockStoreModel> _functionBlocks;
    /// <summary>
    /// The same options are used for every Serialize and Deserialize call, so the custom element
    /// converter and the unescaped Unicode output apply to both directions.
    /// </summary>
    private readonly JsonSerializerOptions _jsonSerializerOptions;
    private readonly FirstAvailableProgramElementNameGenerator _nameGenerator;
    private readonly IChangeSourceCodeService _changeSourceCode;

    public FunctionBlockTemplateRepository(IChangeSourceCodeService changeSourceCode)
    {
        _changeSourceCode = changeSourceCode;
        _functionBlocks = new Dictionary<Guid, FunctionBlockStoreModel>();
        _jsonSerializerOptions = new JsonSerializerOptions
        {
            WriteIndented = true,
            Converters =
            {
                new FunctionBlockElementConverter(new AesCoder())
            },
            Encoder = JavaScriptEncoder.Create(new TextEncoderSettings(UnicodeRanges.All))
        };
        _nameGenerator = new FirstAvailableProgramElementNameGenerator();
    }

    /// <summary>
    /// Adds or overwrites the entry under the block's UniqueId. The block's recorded events are
    /// dispatched only after the new model is in the dictionary.
    /// </summary>
    public void Store(FunctionBlock functionBlock)
    {
        _functionBlocks[functionBlock.UniqueId] = To(functionBlock.CreateSnapshot());
        DomainEvents.Dispatch(functionBlock.GetRecordedEvents());
    }

    public FunctionBlock? LoadByUniqueId(Guid functionBlockUId)
    {
        if (!_functionBlocks.TryGetValue(functionBlockUId, out var functionBlock))
        {
            return null;
        }

        return new FunctionBlock(From(functionBlock));
    }

    /// <summary>
    /// The name match ignores case by ordinal comparison. If several names match, the first one in
    /// dictionary enumeration order wins.
    /// </summary>
    public FunctionBlock? LoadByName(string templateName)
    {
        var functionBlock =
            _functionBlocks.Values.FirstOrDefault(item => string.Equals(item.StoreModel.Name, templateName, StringComparison.OrdinalIgnoreCase));
        
        return functionBlock is not null ? new FunctionBlock(From(functionBlock)) : null;
    }

    /// <summary>
    /// The result is lazy. Each enumeration builds new FunctionBlock objects from the dictionary as
    /// it is at that moment.
    /// </summary>
    public IEnumerable<FunctionBlock> LoadAll()
    {
        return _functionBlocks.Values.Select(item => new FunctionBlock(From(item)));
    }

    public void Clear()
    {
        _functionBlocks.Clear();
    }

    public bool Contains(Guid id)
    {
        return _functionBlocks.ContainsKey(id);
    }

    /// <summary>
    /// True only when the block exists and its current ModificationLabel equals the given id. This
    /// lets a caller tell whether a stored block has changed since it was read.
    /// </summary>
    public bool Contains(Guid uniqueId, Guid modificationId)
    {
        return _functionBlocks.TryGetValue(uniqueId, out var existingStoreModel) && existingStoreModel.StoreModel.ModificationLabel == modificationId;
    }

    public bool ContainsByModificationLabel(Guid modificationLabel)
    {
        return _functionBlocks.Values.Any(item => item.StoreModel.ModificationLabel == modificationLabel);
    }

    public void RemoveById(Guid id)
    {
        _functionBlocks.Remove(id);
    }
    
    /// <summary>
    /// SingleOrDefault throws InvalidOperationException if two stored blocks share a label, so
    /// labels are expected to be unique across the repository.
    /// </summary>
    public FunctionBlock? LoadByModificationLabel(Guid modificationLabel)
    {
        var functionBlock = _functionBlocks.Values.SingleOrDefault(item => item.StoreModel.ModificationLabel == modificationLabel);
        if (functionBlock is null)
        {
            return null;
        }

        return new FunctionBlock(From(functionBlock));
    }

    /// <summary>
    /// Returns every block whose nested invoked elements include the given id, meaning the blocks
    /// that call that element.
    /// </summary>
    public IEnumerable<FunctionBlock> LoadAllUsages(Guid programElementUId)
    {
        return _functionBlocks.Values
                              .Where(fb => fb.NestedInvokedElements.Any(item => item == programElementUId))
                              .Select(item => new FunctionBlock(From(item)));
    }

    /// <summary>
    /// An unknown id gives an empty sequence, not null.
    /// </summary>
    public IEnumerable<Guid> LoadNestedElementsByUniqueId(Guid programElementId)
    {
        return _functionBlocks.TryGetValue(programElementId, out var storeModel) ? storeModel.NestedInvokedElements : Enumerable.Empty<Guid>();
    }

    /// <summary>
    /// Replaces the whole repository contents. A null or empty string, or JSON that deserializes to
    /// null, leaves the current contents untouched.
    /// </summary>
    public void Deserialize(string data)
    {
        if (string.IsNullOrEmpty(data))
        {
            return;
        }
        
        var storeModels = JsonSerializer.Deserialize<BaseProgramElementStoreModel[]>(data, _jsonSerializerOptions);
        if (storeModels is null)
        {
            return;
        }

        // The data must contain only function block models. One element of any other program
        // element type rejects the whole input before anything is replaced.
        if (storeModels.Any(storeModel => storeModel is not FunctionBlockStoreModelBase))
        {
            throw new InvalidOperationException();
        }

        // ToDictionary throws on duplicate ids, so the dictionary is replaced only when all ids
        // are distinct. A block counts as locked when its password is not empty.
        _functionBlocks = storeModels.OfType<FunctionBlockStoreModelBase>()
                                     .ToDictionary(item => item.Id,
                                                   item => new FunctionBlockStoreModel
                                                   {
                                                       StoreModel = AssignDefaultIfNotExist(item),
                                                       IsLocked = !string.IsNullOrEmpty(item.Password),
                                                       NestedInvokedElements = Array.Empty<Guid>(),
                                                   });

        // Data without a ModificationLabel (Guid.Empty) gets a new random label in a copy. Every
        // loaded block therefore has a label that the label-based lookups and imports can match
        // on.
        static FunctionBlockStoreModelBase AssignDefaultIfNotExist(FunctionBlockStoreModelBase storeModel)
        {
            if (storeModel.ModificationLabel != default)
            {
                return storeModel;
            }

            return new FunctionBlockStoreModelBase(storeModel)
            {
                ModificationLabel = Guid.NewGuid()
            };
        }
    }

    /// <summary>
    /// An empty repository gives a default (zero-length) memory, not an empty JSON array;
    /// Deserialize treats an empty string as nothing to load.
    /// </summary>
    public ReadOnlyMemory<byte> Serialize()
    {
        if (_functionBlocks.Count == 0)
        {
            return default;
        }

        // The models are typed as BaseProgramElementStoreModel, the same element type that
        // Deserialize reads back.
        return JsonSerializer.SerializeToUtf8Bytes(_functionBlocks.Values.Select(item => item.StoreModel).OfType<BaseProgramElementStoreModel>(), _jsonSerializerOptions);
    }

    /// <summary>
    /// Hands the store models of the requested ids to the given serializer and returns the ids it
    /// does not hold.
    /// </summary>
    public SerializeOnlyResult SerializeOnly(IEnumerable<Guid> programElements, IStProgramElementSerializer serializer)
    {
        var unhandled = new List<Guid>();

        // Ids are sorted lazily. The unhandled list is filled only while the serializer enumerates
        // this sequence, so its content depends on serializer.Add consuming the sequence before
        // SerializeOnly returns.
        IEnumerable<FunctionBlockStoreModelBase> GetStoreModels()
        {
            foreach (var programElement in programElements)
            {
                if (_functionBlocks.TryGetValue(programElement, out var storeModel))
                {
                    yield return storeModel.StoreModel;
                }
                else
                {
                    unhandled.Add(programElement);
                }
            }
        }
        
        serializer.Add(GetStoreModels());
        return new SerializeOnlyResult(unhandled);
    }

    /// <summary>
    /// Imports blocks from another serializer as additions. Replacement events come first, then id
    /// remapping and clash renaming, and only blocks whose ModificationLabel is not already in the
    /// repository are stored. Each stored block records ProjectModifiedEvent and
    /// FunctionBlockAdded.
    /// </summary>
    public void AddAsNewFrom(IStProgramElementSerializer serializer, IEventDispatcher eventDispatcher)
    {
        var deserializedFunctionBlocks = serializer.Get<FunctionBlockStoreModelBase>().ToArray();
        // This runs before any new entries are written, so the label join compares only against
        // blocks that were already present.
        CheckIfFunctionBlocksWereReplaced(deserializedFunctionBlocks, eventDispatcher);
        
        // The existing names are captured as an array up front, so blocks added by this import do
        // not affect clash detection.
        var storeModels = SelectFunctionBlocksByName(
                              deserializedFunctionBlocks,
                              _functionBlocks.Values.Select(item => item.StoreModel.Name).ToArray(),
                              eventDispatcher);
        // Imported models carry no nested-element information, so each starts with an empty list.
        foreach (var replacingStoreModel in storeModels)
        {
            _functionBlocks[replacingStoreModel.Id] = new FunctionBlockStoreModel
            {
                StoreModel = replacingStoreModel,
                IsLocked = !string.IsNullOrEmpty(replacingStoreModel.Password),
                NestedInvokedElements = Array.Empty<Guid>()
            };
            
            eventDispatcher.RecordEvent(new ProjectModifiedEvent());
            eventDispatcher.RecordEvent(new FunctionBlockAdded(replacingStoreModel.Id));
        }
    }

    /// <summary>
    /// An incoming block whose ModificationLabel matches a stored block but whose id differs counts
    /// as the same block under another id. A FunctionBlockReplaced event maps the incoming id to
    /// the stored one.
    /// </summary>
    private void CheckIfFunctionBlocksWereReplaced(IEnumerable<FunctionBlockStoreModelBase> addingStoreModels,
                                                   IEventDispatcher eventDispatcher)
    {
        var existingStoreModels = _functionBlocks.Values.Select(item => item.StoreModel);
        var replacedStoreModels = addingStoreModels.Join(existingStoreModels, 
                                                         addingFb => addingFb.ModificationLabel, 
                                                         existedFb => existedFb.ModificationLabel,
                                                         (addingFb, existedFb) => new { addingFb, existedFb })
                                                   .Where(pair => pair.addingFb.Id != pair.existedFb.Id);

        foreach (var replacedStoreModel in replacedStoreModels)
        {
            eventDispatcher.RecordEvent(new FunctionBlockReplaced(replacedStoreModel.addingFb.Id, replacedStoreModel.existedFb.Id));
        }
    }

    /// <summary>
    /// Returns remapped copies of only the incoming blocks with unknown labels. Along the way it
    /// records replace and rename events and collects every old→new type name pair. Those pairs are
    /// then applied to the source code of every returned block.
    /// </summary>
    private IEnumerable<FunctionBlockStoreModelBase> SelectFunctionBlocksByName(
        IReadOnlyList<FunctionBlockStoreModelBase> addingStoreModels,
        IReadOnlyList<string> existingNames, 
        IEventDispatcher eventDispatcher)
    {
        var renamingDictionary = new List<(string oldName, string newName)>();
        var resultStoreModels = new Dictionary<Guid, FunctionBlockStoreModelBase>();
        // Clash detection ignores case, so an incoming "timer" clashes with a stored "Timer".
        var existingNamesSet = existingNames.ToHashSet(StringComparer.InvariantCultureIgnoreCase);

        var newStoreModels = ExcludeExistingFunctionBlocks(addingStoreModels).ToArray();
        // Maps each incoming id to its final id. Blocks whose label is already stored map to the
        // stored block's id, and new blocks get a fresh Guid. ToDictionary throws if two incoming
        // blocks share an id.
        var dictionaryUniqueIds =
            GetUniqueIdDictionaryFromRepository(addingStoreModels)
               .Concat(newStoreModels.Select(item => (item.Id, Guid.NewGuid())))
               .ToDictionary(item => item.Item1, item => item.Item2);

        foreach (var newStoreModel in newStoreModels)
        {
            // Every new block records a replacement from its incoming id to its fresh id, so
            // references to the old id can be redirected.
            eventDispatcher.RecordEvent(new FunctionBlockReplaced(newStoreModel.Id, dictionaryUniqueIds[newStoreModel.Id]));
            // Without a name clash, only the id changes and the source code is kept as is.
            if (!existingNamesSet.Contains(newStoreModel.Name))
            {
                var newwStoreModel = new FunctionBlockStoreModelBase(newStoreModel)
                {
                    Id = dictionaryUniqueIds[newStoreModel.Id]
                };
                resultStoreModels[newwStoreModel.Id] = newwStoreModel;
                continue;
            }

            // The generator sees both the stored names and all incoming names, so the chosen name
            // avoids both sets. The block's own source is rewritten so its declared type name
            // matches.
            var newName = _nameGenerator.Generate(newStoreModel.Name, existingNames.Concat(addingStoreModels.Select(item => item.Name)));
            var storeModel = new FunctionBlockStoreModelBase(newStoreModel)
            {
                Id = dictionaryUniqueIds[newStoreModel.Id],
                SourceCode = _changeSourceCode.ChangeFunctionBlockTypeName(newStoreModel.SourceCode, newStoreModel.Name, newName),
                Name = newName
            };
            resultStoreModels[storeModel.Id] = storeModel;
            renamingDictionary.Add((newStoreModel.Name, newName));
            eventDispatcher.RecordEvent(new FunctionBlockRenamed(storeModel.Id, newStoreModel.Name, newName));
        }

        // An incoming block that matches a stored one by label but has a different name still
        // counts as the stored block. Its incoming name is queued to be rewritten to the stored
        // name in the other imported sources.
        void SelectExistingRenamedFunctionBlockNames()
        {
            var modificationLabels = _functionBlocks.Values.Select(item => item.StoreModel.ModificationLabel).ToHashSet();
            foreach (var fb in addingStoreModels.Where(item => modificationLabels.Contains(item.ModificationLabel)))
            {
                var existedName = _functionBlocks.Values.Single(item => item.StoreModel.ModificationLabel == fb.ModificationLabel).StoreModel.Name;
                if (!string.Equals(fb.Name, existedName, StringComparison.InvariantCultureIgnoreCase))
                {
                    renamingDictionary.Add((fb.Name, existedName));
                    eventDispatcher.RecordEvent(new FunctionBlockRenamed(fb.Id, fb.Name, existedName));
                }
            }
        }
        
        SelectExistingRenamedFunctionBlockNames();

        // Rewrites every result block's source code, including blocks already renamed above, so
        // calls to a renamed type follow the new name. The values are copied to an array first
        // because the dictionary is updated inside the loop.
        void RenameInOtherFunctionBlocks(IDictionary<Guid, FunctionBlockStoreModelBase> storeModels, string oldName, string newName)
        {
            foreach (var storeModel in storeModels.Values.ToArray())
            {
                var renamedStoreModel = new FunctionBlockStoreModelBase(storeModel)
                {
                    SourceCode = _changeSourceCode.ChangeFunctionBlockTypeName(storeModel.SourceCode, oldName, newName)
                };
                storeModels[storeModel.Id] = renamedStoreModel;
            }
        }

        // Pairs are applied in the order collected: clash renames first, then renames of existing
        // blocks.
        foreach (var (oldName, newName) in renamingDictionary)
        {
            RenameInOtherFunctionBlocks(resultStoreModels, oldName, newName);
        }
        
        return resultStoreModels.Values;
    }

    /// <summary>
    /// Yields an (incoming id, stored id) pair for each incoming block whose label is already
    /// stored. SingleOrDefault throws if two stored blocks share that label.
    /// </summary>
    private IEnumerable<(Guid oldId, Guid newId)> GetUniqueIdDictionaryFromRepository(IEnumerable<FunctionBlockStoreModelBase> addingStoreModels)
    {
        foreach (var storeModel in addingStoreModels)
        {
            var fb = _functionBlocks.Values.SingleOrDefault(item => item.StoreModel.ModificationLabel == storeModel.ModificationLabel);
            if (fb is not null)
            {
                yield return (storeModel.Id, fb.StoreModel.Id);
            }
        }
    }

    /// <summary>
    /// Keeps only incoming blocks whose ModificationLabel is not yet stored. These are the blocks
    /// that will actually be added.
    /// </summary>
    private IEnumerable<FunctionBlockStoreModelBase> ExcludeExistingFunctionBlocks(IEnumerable<FunctionBlockStoreModelBase> addingStoreModels)
    {
        var modificationLabels = _functionBlocks.Values.Select(item => item.StoreModel.ModificationLabel).ToHashSet();
        return addingStoreModels.Where(item => !modificationLabels.Contains(item.ModificationLabel));
    }

    #region To/From Mapper

    /// <summary>
    /// Flattens a snapshot into index-aligned arrays. Input entry i, output entry i and variable
    /// entry i in each parallel array describe the same item, and From relies on that alignment.
    /// Default values are flattened in variable order through GetDefaultValues. For example, a
    /// scalar followed by an array whose ranges total 3 gives four entries.
    /// </summary>
    private static FunctionBlockStoreModel To(FunctionBlockSnapshot snapshot)
    {
        return new FunctionBlockStoreModel
        {
            StoreModel = new FunctionBlockStoreModelBase
            {
                Id = snapshot.Id,
                Name = snapshot.Name,
                InputNames = snapshot.Inputs.Select(item => item.Name).ToArray(),
                InputDataTypes = snapshot.Inputs.Select(item => (int)item.DataType).ToArray(),
                InputVariableIndexes = snapshot.Inputs.Select(item => item.VariableIndex).ToArray(),
                InputArrayRanges = snapshot.Inputs.Select(item => Translator.To(item.ArrayRanges)).ToArray(),
                OutputNames = snapshot.Outputs.Select(item => item.Name).ToArray(),
                OutputDataTypes = snapshot.Outputs.Select(item => (int)item.DataType).ToArray(),
                OutputVariableIndexes = snapshot.Outputs.Select(item => item.VariableIndex).ToArray(),
                OutputArrayRanges = snapshot.Outputs.Select(item => Translator.To(item.ArrayRanges)).ToArray(),
                SourceCode = snapshot.SourceCode,
                LastModificationId = snapshot.ApiModificationId,
                VariableStorageTypes = snapshot.VariableSnapshots.Select(item => (int)item.Variable.StorageType).ToArray(),
                VariableDataTypes = snapshot.VariableSnapshots.Select(item => (int)item.Variable.Type).ToArray(),
                VariableNames = snapshot.VariableSnapshots.Select(item => item.Variable.Name).ToArray(),
                DefaultValues = snapshot.VariableSnapshots.SelectMany(GetDefaultValues).ToArray(),
                VariableIndexes = snapshot.VariableIndexes.ToArray(),
                FbInstances = snapshot.FbInstances.Select(FunctionBlockInstanceStoreModel.From).ToArray(),
                FbInstanceIndexes = snapshot.FbInstanceIndexes.ToArray(),
                ArrayRanges = snapshot.VariableSnapshots.Select(item => Translator.To(item.ArrayRanges)).ToArray(),
                ModificationLabel = snapshot.ModificationLabel,
                CreationDateTime = snapshot.CreationDateTime,
                Password = snapshot.Password.Value
            },
            IsLocked = snapshot.IsLocked,
            NestedInvokedElements = snapshot.NestedInvokedElements
        };
    }

    private static FunctionBlockSnapshot From(FunctionBlockStoreModel m)
    {
        var inputs = CreateInputSnapshots(m).ToArray();
        var outputs = CreateOutputSnapshots(m).ToArray();
        var variableSnapshots = CreateFunctionalBlockVariableSnapshots(m).ToArray();

        // Older data may lack variable indexes, instance lists, instance indexes or nested
        // elements. Variable indexes then default to 0..n-1, and the others default to empty.
        return new FunctionBlockSnapshot(
            m.StoreModel.Id,
            inputs,
            outputs,
            m.StoreModel.Name,
            new Password(m.StoreModel.Password),
            m.IsLocked,
            m.StoreModel.SourceCode,
            m.StoreModel.LastModificationId,
            variableSnapshots,
            m.StoreModel.VariableIndexes ?? Enumerable.Range(0, variableSnapshots.Length),
            m.StoreModel.FbInstances?.Select(item => item.CreateFunctionBlockInstanceSnapshot()) ?? Array.Empty<VariableAsFbInstanceSnapshot>(),
            m.StoreModel.FbInstanceIndexes ?? Array.Empty<int>(),
            GetModificationLabel(m.StoreModel),
            m.NestedInvokedElements ?? Array.Empty<Guid>(),
            m.StoreModel.CreationDateTime);
        
        // A missing label gets a new random Guid on each load, so two loads of the same unlabelled
        // model report different labels.
        static Guid GetModificationLabel(FunctionBlockStoreModelBase storeModel) => (storeModel.ModificationLabel == default) ? Guid.NewGuid() : storeModel.ModificationLabel;
    }

    /// <summary>
    /// The input arrays must have the same length as InputNames. Without stored input ranges, every
    /// input is read as a scalar.
    /// </summary>
    private static IEnumerable<FunctionBlockInputSnapshot> CreateInputSnapshots(FunctionBlockStoreModel m)
    {
        return Enumerable.Range(0, m.StoreModel.InputNames.Length)
                         .Select(i => new FunctionBlockInputSnapshot(
                                     m.StoreModel.InputNames[i],
                                     Translator.FromDataType(m.StoreModel.InputDataTypes[i]),
                                     m.StoreModel.InputVariableIndexes[i],
                                     m.StoreModel.InputArrayRanges is not null
                                         ? Translator.From(m.StoreModel.InputArrayRanges[i]).ToArray()
                                         : Array.Empty<ArrayRange>()));
    }
    
    private static IEnumerable<FunctionBlockOutputSnapshot> CreateOutputSnapshots(FunctionBlockStoreModel m)
    {
        return Enumerable.Range(0, m.StoreModel.OutputNames.Length)
                         .Select(i => new FunctionBlockOutputSnapshot(
                                     m.StoreModel.OutputNames[i],
                                     Translator.FromDataType(m.StoreModel.OutputDataTypes[i]),
                                     m.StoreModel.OutputVariableIndexes[i],
                                     m.StoreModel.OutputArrayRanges is not null
                                         ? Translator.From(m.StoreModel.OutputArrayRanges[i]).ToArray()
                                         : Array.Empty<ArrayRange>()));
    }

    /// <summary>
    /// Rebuilds variables in stored order, using defaultValueIndex as a cursor into the flat
    /// DefaultValues array. The cursor must advance exactly as GetDefaultValues wrote entries, or
    /// every later default would shift.
    /// </summary>
    private static IEnumerable<FunctionalBlockVariableSnapshot> CreateFunctionalBlockVariableSnapshots(FunctionBlockStoreModel m)
    {
        var defaultValueIndex = 0;
        // Without stored ranges, every variable is treated as a scalar, one empty range set per
        // storage type.
        var arrayRanges = m.StoreModel.ArrayRanges?.Select(item => Translator.From(item).ToArray()).ToArray() ?? 
                          Enumerable.Repeat(Array.Empty<ArrayRange>(), m.StoreModel.VariableStorageTypes.Length).ToArray();
        for (var i = 0; i < m.StoreModel.VariableStorageTypes.Length; i++)
        {
            var variableType = Translator.FromDataType(m.StoreModel.VariableDataTypes[i]);
            var ranges = arrayRanges[i];
            if (ranges.Length == 0)
            {
                var scalarVariable = new VariableSnapshot(m.StoreModel.VariableNames[i],
                                                 (StorageType)Enum.ToObject(typeof(StorageType), m.StoreModel.VariableStorageTypes[i]),
                                                 variableType);
                // A scalar takes one entry and moves the cursor by one.
                var defaultValue = Translator.From(m.StoreModel.DefaultValues[defaultValueIndex++], variableType);
                yield return new FunctionalBlockVariableSnapshot(scalarVariable, defaultValue, ranges);
                continue;
            }

            yield return new FunctionalBlockVariableSnapshot(
                new VariableSnapshot(m.StoreModel.VariableNames[i],
                                     (StorageType)Enum.ToObject(typeof(StorageType), m.StoreModel.VariableStorageTypes[i]),
                                     variableType),
                CreateDefaultValue(arrayRanges[i].Sum(item => item.GetLength()), variableType),
                ranges);

            // Reads arrayLength entries as one array default. For example, with the cursor at 1
            // and a length of 3, it reads entries 1 to 3 and leaves the cursor at 4.
            object? CreateDefaultValue(int arrayLength, VariableType variableType)
            {
                // A total length of zero still moves past the single entry GetDefaultValues writes
                // for that case, and the default is null.
                if (arrayLength <= 0)
                {
                    defaultValueIndex++;
                    return null;
                }

                var arrayValues = m.StoreModel.DefaultValues.Skip(defaultValueIndex).Take(arrayLength).ToArray();
                defaultValueIndex += arrayLength;
                // If any element is missing, the whole array default becomes null. An array that
                // was shorter than its ranges, and padded with nulls on write, therefore reads
                // back as null.
                if (arrayValues.Any(item => item is null))
                {
                    return null;
                }

                return Enumerable.Range(0, arrayLength).Select(index => Translator.From(arrayValues[index], variableType)).ToArray();
            }
        }
    }

    #endregion

    /// <summary>
    /// Gives the flat string entries for one variable's default. The count is the sum of its range
    /// lengths, or one entry for a scalar. For example, ranges of lengths 2 and 3 give five
    /// entries.
    /// </summary>
    private static IEnumerable<string?> GetDefaultValues(FunctionalBlockVariableSnapshot variableSnapshot)
    {
        var length = variableSnapshot.ArrayRanges.Sum(item => item.GetLength());
        // A negative total is rejected. An array default is written element by element, and a
        // non-array default is repeated for every slot.
        return length switch
        {
            < 0 => throw new NotSupportedException(),
            0 => Enumerable.Repeat<string?>(variableSnapshot.DefaultValue?.ToString(), 1),
            _ when variableSnapshot.DefaultValue is Array arrayValue => Enumerable.Range(0, length)
                                                                                  .Select(i =>
                                                                                   {
                                                                                       // Slots past the end of a shorter default array are
                                                                                       // padded with null, so the entry count always equals
                                                                                       // the range total.
                                                                                       if (i >= arrayValue.Length)
                                                                                       {
                                                                                           return null;
                                                                                       }

                                                                                       return arrayValue.GetValue(i)?.ToString();
                                                                                   }),
            _ => Enumerable.Repeat<string?>(variableSnapshot.DefaultValue?.ToString(), length)
        };
    }
}
