/*
 * Converts remote-variable descriptions between the application-layer RemoteVariableData, the
 * message types RemoteNetworkVariableData, VariableData and VariableType, the MasterModbus message
 * enums and the relay library's VariableType. Record conversions copy fields positionally and hand
 * the Modbus function and variable type to the enum mappers below, which are one-to-one switches.
 * The ToLogicContext and FromLogicContext overloads are chosen by argument type, so one name
 * covers several directions. MasterModbus values are only converted inward, never produced.
 */
using System;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master;
using ProgramRelayFbd.Messages;
using MasterModbus.Messages;
using VariableType = ProgramRelayFbd.Messages.VariableType;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Master
{
    /// <summary>
    /// Has no instance state; every member is static.
    /// </summary>
    internal sealed class VariableTranslator
    {
        internal static RemoteNetworkVariableData ToMessageData(RemoteVariableData data)
        {
            // Arguments are positional, and this constructor takes RegisterCount before
            // VariableAsCommand and ByChanging, while the RemoteVariableData constructor in
            // FromMessageData takes it last. Keep each call in its own constructor's order. An
            // unmapped function throws NotSupportedException, and an unmapped type throws
            // InvalidOperationException.
            return new RemoteNetworkVariableData(data.VariableUniqueId,
                                                 data.Name, 
                                                 ToLogicContext(data.VariableType),
                                                 data.Register,
                                                 data.Bit,
                                                 data.Comment,
                                                 ToLogicContext(data.Function), 
                                                 data.Period, 
                                                 data.RegisterCount,
                                                 data.VariableAsCommand, 
                                                 data.ByChanging);
        }

        internal static VariableData ToLogicContext(IVariableDescriptor variableDescriptor)
        {
            // Builds message-side VariableData from the descriptor's id, name and converted type.
            // The fourth argument is always passed as null.
            return new VariableData(variableDescriptor.UniqueId,
                                    variableDescriptor.NameVariable,
                                    ToLogicContext(variableDescriptor.TypeVariable),
                                    null);
        }

        internal static RemoteVariableData FromMessageData(RemoteNetworkVariableData data)
        {
            // Inverse of ToMessageData: it reads UniqueId and NameVariable from the message and
            // converts Type and Function back through the FromLogicContext overloads. The argument
            // order follows the RemoteVariableData constructor, not the message one.
            return new RemoteVariableData(data.UniqueId,
                                          data.NameVariable,
                                          FromLogicContext(data.Type),
                                          data.Register,
                                          data.Bit,
                                          data.Comment,
                                          FromLogicContext(data.Function),
                                          data.Period, 
                                          data.VariableAsCommand, 
                                          data.ByChanging,
                                          data.RegisterCount);
        }

        public static RemoteNetworkVariableData.ModbusFunction ToLogicContext(RemoteVariableData.ModbusFunction function)
        {
            // Maps each of the nine function members to the same-named member of the message enum.
            // Any other value, such as an integer cast to the enum, throws NotSupportedException.
            // A member added to either enum needs a case here and in FromLogicContext to
            // round-trip.
            switch (function)
            {
                    case RemoteVariableData.ModbusFunction.OxO1:
                        return RemoteNetworkVariableData.ModbusFunction.OxO1;
                    case RemoteVariableData.ModbusFunction.OxO2:
                        return RemoteNetworkVariableData.ModbusFunction.OxO2;
                    case RemoteVariableData.ModbusFunction.OxO3:
                        return RemoteNetworkVariableData.ModbusFunction.OxO3;
                    case RemoteVariableData.ModbusFunction.OxO4:
                        return RemoteNetworkVariableData.ModbusFunction.OxO4;
                    case RemoteVariableData.ModbusFunction.OxO5:
                        return RemoteNetworkVariableData.ModbusFunction.OxO5;
                    case RemoteVariableData.ModbusFunction.OxO6:
                        return RemoteNetworkVariableData.ModbusFunction.OxO6;
                    case RemoteVariableData.ModbusFunction.OxOf:
                        return RemoteNetworkVariableData.ModbusFunction.OxOf;
                    case RemoteVariableData.ModbusFunction.Ox1O:
                        return RemoteNetworkVariableData.ModbusFunction.Ox1O;
                    case RemoteVariableData.ModbusFunction.None:
                        return RemoteNetworkVariableData.ModbusFunction.None;
                    default:
                        throw new NotSupportedException();
            }
        }

        internal static RemoteVariableData.ModbusFunction FromLogicContext(RemoteNetworkVariableData.ModbusFunction data)
        {
            // Reverse of the mapping above, with the same nine members in a different case order;
            // for example, OxOf in the message enum becomes OxOf in RemoteVariableData.
            switch (data)
            {
                case RemoteNetworkVariableData.ModbusFunction.OxO3:
                    return RemoteVariableData.ModbusFunction.OxO3;
                case RemoteNetworkVariableData.ModbusFunction.Ox1O:
                    return RemoteVariableData.ModbusFunction.Ox1O;
                case RemoteNetworkVariableData.ModbusFunction.OxO1:
                    return RemoteVariableData.ModbusFunction.OxO1;
                case RemoteNetworkVariableData.ModbusFunction.OxO2:
                    return RemoteVariableData.ModbusFunction.OxO2;
                case RemoteNetworkVariableData.ModbusFunction.OxO4:
                    return RemoteVariableData.ModbusFunction.OxO4;
                case RemoteNetworkVariableData.ModbusFunction.OxO5:
                    return RemoteVariableData.ModbusFunction.OxO5;
                case RemoteNetworkVariableData.ModbusFunction.OxO6:
                    return RemoteVariableData.ModbusFunction.OxO6;
                case RemoteNetworkVariableData.ModbusFunction.OxOf:
                    return RemoteVariableData.ModbusFunction.OxOf;
                case RemoteNetworkVariableData.ModbusFunction.None:
                    return RemoteVariableData.ModbusFunction.None;
                default:
                    throw new NotSupportedException();
            }
        }

        internal static RemoteVariableData.ModbusFunction FromMasterContext(MasterModbus.Messages.ModbusFunction data)
        {
            // Same nine-member mapping, with the MasterModbus function enum as the source.
            switch (data)
            {
                case MasterModbus.Messages.ModbusFunction.OxO3:
                    return RemoteVariableData.ModbusFunction.OxO3;
                case MasterModbus.Messages.ModbusFunction.Ox1O:
                    return RemoteVariableData.ModbusFunction.Ox1O;
                case MasterModbus.Messages.ModbusFunction.OxO1:
                    return RemoteVariableData.ModbusFunction.OxO1;
                case MasterModbus.Messages.ModbusFunction.OxO2:
                    return RemoteVariableData.ModbusFunction.OxO2;
                case MasterModbus.Messages.ModbusFunction.OxO4:
                    return RemoteVariableData.ModbusFunction.OxO4;
                case MasterModbus.Messages.ModbusFunction.OxO5:
                    return RemoteVariableData.ModbusFunction.OxO5;
                case MasterModbus.Messages.ModbusFunction.OxO6:
                    return RemoteVariableData.ModbusFunction.OxO6;
                case MasterModbus.Messages.ModbusFunction.OxOf:
                    return RemoteVariableData.ModbusFunction.OxOf;
                case MasterModbus.Messages.ModbusFunction.None:
                    return RemoteVariableData.ModbusFunction.None;
                default:
                    throw new NotSupportedException();
            }
        }

        public static VariableType ToLogicContext(Jalmenex.ProgrammableRelay.VariableType type)
        {
            // Maps five variable types one to one, with the relay library's BCD32 becoming the
            // message enum's Bcd32. Unlike the function mappers, an unmapped value throws
            // InvalidOperationException, which matters to callers that catch by exception type.
            switch(type)
            {
                case Jalmenex.ProgrammableRelay.VariableType.Unsigned32Bit:
                    return VariableType.Unsigned32Bit;
                case Jalmenex.ProgrammableRelay.VariableType.Real32FloatingPointNumber:
                    return VariableType.Real32FloatingPointNumber;
                case Jalmenex.ProgrammableRelay.VariableType.Real64FloatingPointNumber:
                    return VariableType.Real64FloatingPointNumber;
                case Jalmenex.ProgrammableRelay.VariableType.Signed64Bit:
                    return VariableType.Signed64Bit;
                case Jalmenex.ProgrammableRelay.VariableType.BCD32:
                    return VariableType.Bcd32;
                default:
                    throw new InvalidOperationException();
            }
        }

        internal static Jalmenex.ProgrammableRelay.VariableType FromLogicContext(VariableType type)
        {
            // Reverse of the type mapping above, turning Bcd32 back into BCD32. Passing a value
            // through ToLogicContext and then this method returns the original for each of the
            // five members.
            switch (type)
            {
                case VariableType.Unsigned32Bit:
                    return Jalmenex.ProgrammableRelay.VariableType.Unsigned32Bit;
                case VariableType.Real32FloatingPointNumber:
                    return Jalmenex.ProgrammableRelay.VariableType.Real32FloatingPointNumber;
                case VariableType.Real64FloatingPointNumber:
                    return Jalmenex.ProgrammableRelay.VariableType.Real64FloatingPointNumber;
                case VariableType.Signed64Bit:
                    return Jalmenex.ProgrammableRelay.VariableType.Signed64Bit;
                case VariableType.Bcd32:
                    return Jalmenex.ProgrammableRelay.VariableType.BCD32;
                default:
                    throw new InvalidOperationException();
            }
        }

        internal static Jalmenex.ProgrammableRelay.VariableType FromMasterContext(MasterModbus.Messages.VariableType type)
        {
            // Brings a MasterModbus variable type into the relay library's enum using the same
            // five members. Any other value throws InvalidOperationException.
            switch (type)
            {
                case MasterModbus.Messages.VariableType.Unsigned32Bit:
                    return Jalmenex.ProgrammableRelay.VariableType.Unsigned32Bit;
                case MasterModbus.Messages.VariableType.Real32FloatingPointNumber:
                    return Jalmenex.ProgrammableRelay.VariableType.Real32FloatingPointNumber;
                case MasterModbus.Messages.VariableType.Real64FloatingPointNumber:
                    return Jalmenex.ProgrammableRelay.VariableType.Real64FloatingPointNumber;
                case MasterModbus.Messages.VariableType.Signed64Bit:
                    return Jalmenex.ProgrammableRelay.VariableType.Signed64Bit;
                case MasterModbus.Messages.VariableType.Bcd32:
                    return Jalmenex.ProgrammableRelay.VariableType.BCD32;
                default:
                    throw new InvalidOperationException();
            }
        }
    }
}
