/*
 * Maps variable descriptors and variable type enums between the relay library and the message
 * types of the FBD and Modbus layers. ConvertTo for a descriptor dispatches on its concrete class
 * and reuses the type overload for the type field. It passes null as the last VariableData
 * argument in every case.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2 {
	using System;
	using ProgramRelayFbd.Messages;
	using VariableType=Jalmenex.ProgrammableRelay.VariableType;

	internal sealed class VariableDescriptorTranslator {
		internal static VariableData ConvertTo(Jalmenex.ProgrammableRelay.IVariableDescriptor variableDescriptor) {
			if (variableDescriptor == null) {
				throw new ArgumentNullException(nameof(variableDescriptor));
			}
			// Cases are tried in order, so an object that matches several patterns takes the first
			// one; any other descriptor class gives NotSupportedException.
			switch (variableDescriptor)
			{
				case VariableInfo variableInfo:
					return new VariableData(
						variableInfo.UniqueId,
						variableInfo.NameVariable,
						ConvertTo(variableInfo.TypeVariable),
						null
					);
				case NetworkVariableInfo networkVariableInfo:
					return new VariableData(
						networkVariableInfo.UniqueId,
						networkVariableInfo.NameVariable,
						ConvertTo(networkVariableInfo.TypeVariable == VariableType.Int ? VariableType.Uint : networkVariableInfo.TypeVariable),
						null
					);
				case EmptyVariableInfo emptyVariable:
					return new VariableData(
						Guid.Empty,
						emptyVariable.NameVariable,
						ConvertTo(emptyVariable.TypeVariable),
						null
					);
				default:
					throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Unknown maps across, but relay types with no case here, such as Time, throw
		/// NotSupportedException.
		/// </summary>
		internal static ProgramRelayFbd.Messages.VariableType ConvertTo(VariableType variableType) {
			switch (variableType) {
				case VariableType.Unknown:
					return ProgramRelayFbd.Messages.VariableType.Unknown;
				case VariableType.Boolean:
					return ProgramRelayFbd.Messages.VariableType.Boolean;
				case VariableType.Uint:
					return ProgramRelayFbd.Messages.VariableType.Uint;
				case VariableType.Int:
					return ProgramRelayFbd.Messages.VariableType.Int;
				case VariableType.Float:
					return ProgramRelayFbd.Messages.VariableType.Float;
				default:
					throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Unlike the opposite direction, message Unknown has no case here and throws
		/// NotSupportedException, so Unknown does not round-trip.
		/// </summary>
		internal static VariableType ConvertFrom(ProgramRelayFbd.Messages.VariableType variableType) {
			switch (variableType) {
				case ProgramRelayFbd.Messages.VariableType.Boolean:
					return VariableType.Boolean;
				case ProgramRelayFbd.Messages.VariableType.Uint:
					return VariableType.Uint;
				case ProgramRelayFbd.Messages.VariableType.Int:
					return VariableType.Int;
				case ProgramRelayFbd.Messages.VariableType.Float:
					return VariableType.Float;
				default:
					throw new NotSupportedException();
			}
		}

		internal static Jalmenex.ProgrammableRelay.VariableType ConvertFrom(MasterModbus.Messages.VariableType variableType) {
			switch (variableType) {
				case MasterModbus.Messages.VariableType.Boolean:
					return Jalmenex.ProgrammableRelay.VariableType.Boolean;
				case MasterModbus.Messages.VariableType.Uint:
					return Jalmenex.ProgrammableRelay.VariableType.Uint;
				case MasterModbus.Messages.VariableType.Int:
					return Jalmenex.ProgrammableRelay.VariableType.Int;
				case MasterModbus.Messages.VariableType.Float:
					return Jalmenex.ProgrammableRelay.VariableType.Float;
				default:
					throw new NotSupportedException();
			}
		}
	}
}
