/*
 * Wraps a network variable description as an input-storage additional variable with a new Guid. It
 * exposes the description's register address and reads the retain flag and name through from it.
 */
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.Helper;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Model;

internal sealed class AdditionalNetworkInputVariable : BaseAdditionalVariable
{
	private readonly NetworkVariableInfo _networkVariable;

	public uint Register => _networkVariable.AddressRegister;

	public AdditionalNetworkInputVariable(NetworkVariableInfo networkVariable, VariableType variableType)
		: base(Guid.NewGuid(), networkVariable.UniqueId, variableType, StorageType.INPUT)
	{
		_networkVariable = networkVariable;
		DefaultValue = networkVariable.DefaultValue;
	}

	public override bool IsRetain
	{
		get
		{
			return _networkVariable.IsRetain;
		}
		set
		{
			throw new NotSupportedException();
		}
	}

	protected override string GetNameVariable()
	{
		return _networkVariable.NameVariable;
	}

	/// <summary>
	/// The copy gets a new Guid but keeps the same wrapped description and the current variable
	/// type, which may have been changed since construction.
	/// </summary>
	public override BaseVariableInfo CloneWithNewId()
	{
		return new AdditionalNetworkInputVariable(_networkVariable, VariableType);
	}
}
