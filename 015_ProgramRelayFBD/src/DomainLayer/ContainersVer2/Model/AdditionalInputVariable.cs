/*
 * Wraps an existing variable description as an input-storage additional variable with a fresh
 * Guid, linked back to the wrapped description's UniqueId. The retain flag and the name are read
 * through from the wrapped object on every access. The default value is copied once, at
 * construction.
 */
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.Helper;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Model;

internal sealed class AdditionalInputVariable : BaseAdditionalVariable
{
	private readonly BaseVariableInfo _variableInfo;

	private AdditionalInputVariable(BaseVariableInfo variableInfo, VariableType variableType)
		: base(Guid.NewGuid(), variableInfo.UniqueId, variableType, StorageType.INPUT)
	{
		_variableInfo = variableInfo;
		DefaultValue = variableInfo.DefaultValue;
	}

	public static AdditionalInputVariable FromStandardVariableInfo(StandardVariableInfo variableInfo, VariableType variableType)
	{
		return new AdditionalInputVariable(variableInfo, variableType);
	}

	/// <summary>
	/// The type is derived from the remote variable's type and register count, not supplied by the
	/// caller.
	/// </summary>
	public static AdditionalInputVariable FromRemoteVariableInfo(RemoteNetworkVariableInfo remoteVariableInfo)
	{
		return new AdditionalInputVariable(remoteVariableInfo, GetTypeFromRemoteVariable(remoteVariableInfo));
	}

	public override bool IsRetain
	{
		get
		{
			return _variableInfo.IsRetain;
		}
		set
		{
			throw new NotSupportedException();
		}
	}

	protected override string GetNameVariable()
	{
		return _variableInfo.NameVariable;
	}

	public override BaseVariableInfo CloneWithNewId()
	{
		return new AdditionalInputVariable(_variableInfo, VariableType);
	}
}
