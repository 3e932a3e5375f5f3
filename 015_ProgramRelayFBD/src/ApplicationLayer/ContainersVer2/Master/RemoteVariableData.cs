/*
 * Read-only snapshot of a remote variable, built from RemoteVariableModel, that folds the model's
 * separate RS485 read and write function fields into one ModbusFunction value.
 * ConvertModbusFunctionFrom does the folding, and the two Get methods split the value back into
 * the read/write pair.
 */
using Jalmenex.DeviceContainersVer2;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using System;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master;

public sealed class RemoteVariableData {

    /// <summary>
    /// None stands for a variable with neither a read nor a write function, and each other member
    /// maps to exactly one Rs485ReadFunction or Rs485WriteFunction member below.
    /// </summary>
    public enum ModbusFunction {
        None,
        OxO1,
        OxO2,
        OxO3,
        OxO4,
        OxO5,
        OxO6,
        Ox1O,
        OxOf
    }
    public ModbusFunction Function { get; }
    public Guid VariableUniqueId { get; }
    public string Name { get; }
    public VariableType VariableType { get; }
    public uint Register { get; }
    public uint Bit { get; }
    public string Comment { get; }
    public int Period { get; }
    public Guid VariableAsCommand { get; }
    public bool ByChanging { get; }
    public int RegisterCount { get; }

    /// <summary>
    /// Stores each argument unchanged, with no validation.
    /// </summary>
    internal RemoteVariableData(Guid uniqueId, string name, VariableType variableType, uint register, uint bit, string comment, ModbusFunction function, int period, Guid variableAsCommand, bool byChanging, int registerCount) {
        VariableUniqueId = uniqueId;
        Name = name;
        VariableType = variableType;
        Register = register;
        Bit = bit;
        Comment = comment;
        Function = function;
        Period = period;
        VariableAsCommand = variableAsCommand;
        ByChanging = byChanging;
        RegisterCount = registerCount;
    }

    internal static RemoteVariableData FromModel(RemoteVariableModel model) {
        if (model == null) {
            throw new ArgumentNullException(nameof(model));
        }
        // Building the function throws NotSupportedException here when the model sets both a read
        // and a write function.
        return new RemoteVariableData(model.UniqueId, model.Name, model.Type, model.Register, model.Bit, model.Comment,
            ConvertModbusFunctionFrom(model.ReadFunction, model.WriteFunction), model.Period, model.VariableAsCommand, model.ByChanging, model.RegisterCount);
    }

    public static ModbusFunction ConvertModbusFunctionFrom(Rs485ReadFunction readFunction, Rs485WriteFunction writeFunction) {
        // Both None gives None, both set throws, and otherwise the one that is set is mapped. For
        // example, read O3 with write None gives OxO3.
        if (readFunction == Rs485ReadFunction.None && writeFunction == Rs485WriteFunction.None) {
            return ModbusFunction.None;
        }
        if (readFunction != Rs485ReadFunction.None && writeFunction != Rs485WriteFunction.None) {
            throw new NotSupportedException();
        }
        return readFunction != Rs485ReadFunction.None
            ? readFunction switch {
                Rs485ReadFunction.O1 => ModbusFunction.OxO1,
                Rs485ReadFunction.O2 => ModbusFunction.OxO2,
                Rs485ReadFunction.O3 => ModbusFunction.OxO3,
                Rs485ReadFunction.O4 => ModbusFunction.OxO4,
                Rs485ReadFunction.None => ModbusFunction.None,
                _ => throw new NotSupportedException(),
            }
            : writeFunction switch {
                Rs485WriteFunction.O5 => ModbusFunction.OxO5,
                Rs485WriteFunction.O6 => ModbusFunction.OxO6,
                Rs485WriteFunction.Of => ModbusFunction.OxOf,
                Rs485WriteFunction.O10 => ModbusFunction.Ox1O,
                _ => throw new NotSupportedException(),
            };
    }

    /// <summary>
    /// Any write function, or None, gives Rs485ReadFunction.None.
    /// </summary>
    internal static Rs485ReadFunction GetRs485ReadFunction(ModbusFunction function) {
        return function switch {
            ModbusFunction.OxO1 => Rs485ReadFunction.O1,
            ModbusFunction.OxO2 => Rs485ReadFunction.O2,
            ModbusFunction.OxO3 => Rs485ReadFunction.O3,
            ModbusFunction.OxO4 => Rs485ReadFunction.O4,
            _ => Rs485ReadFunction.None,
        };
    }

    /// <summary>
    /// Mirror of GetRs485ReadFunction. Passing both results to ConvertModbusFunctionFrom returns
    /// the original value for every ModbusFunction member.
    /// </summary>
    internal static Rs485WriteFunction GetRs485WriteFunction(ModbusFunction function) {
        return function switch {
            ModbusFunction.OxO5 => Rs485WriteFunction.O5,
            ModbusFunction.OxO6 => Rs485WriteFunction.O6,
            ModbusFunction.OxOf => Rs485WriteFunction.Of,
            ModbusFunction.Ox1O => Rs485WriteFunction.O10,
            _ => Rs485WriteFunction.None,
        };
    }
}
