/*
 * Holds a deferred command processor for the master module and maps the relay's four Modbus
 * variable types to the module's message enum.
 */
using System;
using CommandProcessor;
using MasterModbus.Messages;
using ProgramRelayFBD.ApplicationLayer;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Master
{
    internal sealed class MasterModbusOutputAdapter : IMasterModbusOutputAdapter
    {
        private readonly Lazy<ICommandProcessor> _masterCommandProcessor;

        public MasterModbusOutputAdapter(Func<ICommandProcessor> masterCommandProcessorLoader)
        {
            // The loader runs on first access to Value, not here; Lazy runs it at most once and
            // caches either its result or its exception.
            _masterCommandProcessor = new Lazy<ICommandProcessor>(masterCommandProcessorLoader);
        }

        internal static VariableType ConvertTo(Jalmenex.ProgrammableRelay.VariableType variableType)
        {
            // Maps each type to the member of the same name; any other value throws
            // NotSupportedException.
            return (variableType) switch
            {
                Jalmenex.ProgrammableRelay.VariableType.DiscreteInput => VariableType.DiscreteInput,
                Jalmenex.ProgrammableRelay.VariableType.Coil => VariableType.Coil,
                Jalmenex.ProgrammableRelay.VariableType.InputRegister => VariableType.InputRegister,
                Jalmenex.ProgrammableRelay.VariableType.HoldingRegister => VariableType.HoldingRegister,
                _ => throw new NotSupportedException(),
            };
        }
    }
}
