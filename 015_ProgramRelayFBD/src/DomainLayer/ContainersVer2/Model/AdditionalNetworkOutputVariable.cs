/*
 * Output-storage counterpart of the network input wrapper: it gets a new Guid linked to the
 * network description's UniqueId, exposes its register address, reads the retain flag and name
 * through, and copies the default value once.
 */
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.Helper;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Model;

internal sealed class AdditionalNetworkOutputVariable : BaseAdditionalVariable
{
	private readonly NetworkVariableInfo _networkVariable;

	public uint Register => _networkVariable.AddressRegister;

	public AdditionalNetworkOutputVariable(NetworkVariableInfo networkVariable, VariableType variableType)
		: base(Guid.NewGuid(), networkVariable.UniqueId, variableType, StorageType.OUTPUT)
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
		// The retain state belongs to the wrapped description, so it cannot be set here.
		set
		{
			throw new NotSupportedException();
		}
	}

	protected override string GetNameVariable()
	{
		return _networkVariable.NameVariable;
	}

	public override BaseVariableInfo CloneWithNewId()
	{
		return new AdditionalNetworkOutputVariable(_networkVariable, VariableType);
	}
}
