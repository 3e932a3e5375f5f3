using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.ProgrammableRelay.Helper;
using Jalmenex.ProgrammableRelay.Interfaces;

namespace Jalmenex.ProgrammableRelay.LowLevelStructures.MasterModbusStructures
{
    /// <summary>
    /// The Modbus master of one interface of the relay and the devices it polls. Analyzing it puts
    /// its requests in the constant memory of the device, one block a request: the slot of the
    /// interface, the request and the address of the variable that takes or gives the value.
    /// </summary>
    public sealed class MasterModbusInfo
    {
        private readonly IReadOnlyList<IModbusDeviceInfo> _devices;
        private readonly IVariableSource _variableSource;
        private readonly CreateModbusRequestService _createRequestService;

        public MasterModbusInfo(IEnumerable<IModbusDeviceInfo> devices, IVariableSource variableSource, IGeneratorFacade generatorFacade,
            CompositeGenerator generator, CreateModbusRequestService createRequestService)
        {
            if (generatorFacade == null)
            {
                throw new ArgumentNullException(nameof(generatorFacade));
            }

            if (generator == null)
            {
                throw new ArgumentNullException(nameof(generator));
            }

            _devices = devices.ToList();
            _variableSource = variableSource ?? throw new ArgumentNullException(nameof(variableSource));
            _createRequestService = createRequestService ?? throw new ArgumentNullException(nameof(createRequestService));
        }

        public int SlotNumber { get; set; }

        /// <summary>
        /// Writes the requests of the variables that the project uses and the program holds; the
        /// others are not polled.
        /// </summary>
        public void Analyze(ISeries200BuilderFacade builderFacade)
        {
            foreach (var device in _devices)
            {
                foreach (var variable in device.GetModbusVariables())
                {
                    if (!_variableSource.IsUsed(variable.VariableId)
                        || !(builderFacade.GetVariable(variable.VariableId) is BaseVariable realVariable))
                    {
                        continue;
                    }

                    foreach (var request in _createRequestService.Create(device, variable))
                    {
                        var block = new List<byte> { checked((byte)SlotNumber) };
                        block.AddRange(request);
                        block.AddRange(BitConverter.GetBytes(checked((ushort)realVariable.Address)));
                        builderFacade.Write(block);
                    }
                }
            }
        }
    }
}
