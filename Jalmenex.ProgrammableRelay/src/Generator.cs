using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.ProgrammableRelay.Factories;
using Jalmenex.ProgrammableRelay.Helper;

namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// Builds the programs of a device: hands out their variables and function block instances and
    /// places them in the memory of the device. One generator serves one compilation.
    /// </summary>
    public abstract class Generator
    {
        private readonly GeneratorComponentsFactory _components;
        private readonly List<ProgramCode> _programs = new List<ProgramCode>();
        private readonly List<BaseVariable> _variables = new List<BaseVariable>();
        private readonly Dictionary<int, FunctionalBlockInstance> _instances = new Dictionary<int, FunctionalBlockInstance>();
        private readonly Dictionary<GlobalVariableIndex, BaseVariable> _inputs = new Dictionary<GlobalVariableIndex, BaseVariable>();
        private readonly Dictionary<GlobalVariableIndex, BaseVariable> _outputs = new Dictionary<GlobalVariableIndex, BaseVariable>();

        protected Generator(GeneratorComponentsFactory components, BaseMemoryManager memoryManager, IGeneratorFacade generatorFacade)
        {
            _components = components ?? throw new ArgumentNullException(nameof(components));
            MemoryManager = memoryManager ?? throw new ArgumentNullException(nameof(memoryManager));
            if (generatorFacade == null)
            {
                throw new ArgumentNullException(nameof(generatorFacade));
            }
        }

        public DeviceDescription DeviceDescription => _components.DeviceDescription;

        /// <summary>
        /// Instances of the function blocks of the programs, by their ids.
        /// </summary>
        public IReadOnlyDictionary<int, FunctionalBlockInstance> Instances => _instances;

        /// <summary>
        /// Count of the function block instances handed out, so that code compiled elsewhere numbers
        /// its own instances after them.
        /// </summary>
        public int UsedCountFB => _instances.Count;

        public int ReservedSystemRetain => MemoryManager.GetUsedSize(StorageType.SystemRetain);

        public int ReservedSystemRam => MemoryManager.GetUsedSize(StorageType.SystemRam);

        public int ReservedVisualizationRam => MemoryManager.GetUsedSize(StorageType.VisualizationRam);

        public int ReservedVisualizationRom => MemoryManager.GetUsedSize(StorageType.VisualizationRom);

        public int ReservedVisualizationResourcesRom => MemoryManager.GetUsedSize(StorageType.VisualizationResourcesRom);

        protected BaseMemoryManager MemoryManager { get; }

        /// <summary>
        /// Bytes that the programs take in the given memory of the device; 0 when the device keeps
        /// what goes there in another memory.
        /// </summary>
        public int GetUsedMemory(StorageType memory) => MemoryManager.GetUsedSizeOfMemory(memory);

        /// <summary>
        /// Makes the variables of the inputs and outputs of the device; the analysis of the scheme
        /// makes the first program.
        /// </summary>
        public virtual void Initialize()
        {
            CreateInputsOutputs(0, DeviceDescription);
        }

        /// <summary>
        /// A new program, numbered after those already made.
        /// </summary>
        public ProgramCode CreateProgram()
        {
            var program = new ProgramCode(this);
            _programs.Add(program);
            return program;
        }

        public IEnumerable<ProgramCode> GetPrograms() => _programs;

        /// <summary>
        /// Every variable in the order in which it was made.
        /// </summary>
        public IEnumerable<BaseVariable> GetVariables() => _variables;

        /// <summary>
        /// The variable with the given id; null when there is none.
        /// </summary>
        public BaseVariable GetVariable(int id)
        {
            return id >= 0 && id < _variables.Count ? _variables[id] : null;
        }

        /// <summary>
        /// The variable of the input at the given index; null when the bus has no such input.
        /// </summary>
        public BaseVariable GetInputVariable(GlobalVariableIndex index) => GetInputOutput(_inputs, index);

        public BaseVariable GetOutputVariable(GlobalVariableIndex index) => GetInputOutput(_outputs, index);

        public FunctionalBlockInstance CreateInstance(FunctionalBlockTemplate template)
        {
            var instance = new FunctionalBlockInstance(_instances.Count, template);
            _instances.Add(instance.InstanceId, instance);
            OnInstanceCreated(instance);
            return instance;
        }

        /// <summary>
        /// Takes a block of the memory of the given kind for data that no variable holds.
        /// </summary>
        public void ReserveMemoryBlock(StorageType storageType, int size)
        {
            MemoryManager.Reserve(storageType, size);
        }

        /// <summary>
        /// Memory of a variable that the relay reads from a device it polls.
        /// </summary>
        public virtual StorageType DetermineInputRemoteVariableStorage()
        {
            return DeviceDescription.ExistTypeStorage(DeviceDescription, StorageType.TemporaryNetworkVariable)
                ? StorageType.TemporaryNetworkVariable
                : StorageType.Ram;
        }

        internal BaseVariable CreateVariable(VariableType type, StorageType storageType)
        {
            return AddVariable(new VariableTemplate(type, ResolveStorage(storageType, null)));
        }

        internal DeviceArrayVariable CreateArrayVariable(ArrayType arrayType, StorageType storageType, object defaultValue,
            IEnumerable<BaseReferenceToVariableDescriptor> references)
        {
            var storage = ResolveStorage(storageType, references);
            var elements = Enumerable.Range(0, arrayType.GetLength())
                .Select(index => new VariableTemplate(null, arrayType.ElementType, storage, ElementValue(defaultValue, index)));
            return (DeviceArrayVariable)AddVariable(new VariableArrayTemplate(elements, null, arrayType.ElementType, storage, defaultValue));
        }

        /// <summary>
        /// The memory that a variable asked for with the given kind takes in this device.
        /// </summary>
        protected virtual StorageType ResolveStorage(StorageType storageType, IEnumerable<BaseReferenceToVariableDescriptor> references)
        {
            return storageType;
        }

        /// <summary>
        /// Called for each new instance, so that a generator places its variables.
        /// </summary>
        protected virtual void OnInstanceCreated(FunctionalBlockInstance instance)
        {
        }

        /// <summary>
        /// Makes the variables of the inputs and outputs of the device at the given position of the
        /// bus, numbered from 0.
        /// </summary>
        protected void CreateInputsOutputs(int devicePositionOnBus, DeviceDescription description)
        {
            foreach (var input in GetInputOutputTypes(description.InputDescriptions, description.InputCount, description.AnalogueInputCount))
            {
                _inputs[new GlobalVariableIndex(devicePositionOnBus, _inputs.Count(item => item.Key.DevicePositionOnBus == devicePositionOnBus))] =
                    AddVariable(new VariableTemplate(input.Name, input.Type, StorageType.Input, null));
            }

            foreach (var output in GetInputOutputTypes(description.OutputDescriptions, description.OutputCount, description.AnalogueOutputCount))
            {
                _outputs[new GlobalVariableIndex(devicePositionOnBus, _outputs.Count(item => item.Key.DevicePositionOnBus == devicePositionOnBus))] =
                    AddVariable(new VariableTemplate(output.Name, output.Type, StorageType.Output, null));
            }
        }

        /// <summary>
        /// The inputs or outputs as the description lists them; a description that only counts them
        /// has the discrete ones first, then the analogue ones.
        /// </summary>
        private static IEnumerable<(string Name, VariableType Type)> GetInputOutputTypes(IList<InOutDescription> descriptions,
            int discreteCount, int analogueCount)
        {
            if (descriptions.Count > 0)
            {
                return descriptions.Select(item => (item.Title,
                    item.RealVariableType != VariableType.Unknown ? item.RealVariableType : item.PinType));
            }

            return Enumerable.Repeat(((string)null, VariableType.BOOL), discreteCount)
                .Concat(Enumerable.Repeat(((string)null, VariableType.Int), analogueCount));
        }

        private BaseVariable AddVariable(VariableTemplate template)
        {
            var variable = _components.VariableFactory.Create(template);
            variable.Address = MemoryManager.Allocate(template.StorageType, Architecture.SizeOf(template));
            if (variable is DeviceArrayVariable array)
            {
                var address = array.Address;
                foreach (var element in array.Elements)
                {
                    element.Address = address;
                    address += Architecture.SizeOf(element.Template);
                }
            }

            variable.Id = _variables.Count;
            _variables.Add(variable);
            return variable;
        }

        private static object ElementValue(object defaultValue, int index)
        {
            return defaultValue is VariableValueAsArray array && index < array.Value.Count ? array.Value[index] : defaultValue;
        }

        private static BaseVariable GetInputOutput(IDictionary<GlobalVariableIndex, BaseVariable> variables, GlobalVariableIndex index)
        {
            return variables.TryGetValue(index, out var variable) ? variable : null;
        }
    }
}
