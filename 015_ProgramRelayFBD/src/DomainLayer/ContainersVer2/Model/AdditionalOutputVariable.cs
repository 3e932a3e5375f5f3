/*
 * Wraps a standard or remote variable description as an output-storage additional variable with a
 * new Guid. From outside the class it can be created only through the two factories.
 */
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.Helper;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Model;

internal sealed class AdditionalOutputVariable : BaseAdditionalVariable
{
	private readonly BaseVariableInfo _variableInfo;

	private AdditionalOutputVariable(BaseVariableInfo variableInfo, VariableType variableType)
		: base(Guid.NewGuid(), variableInfo.UniqueId, variableType, StorageType.OUTPUT)
	{
		_variableInfo = variableInfo;
		DefaultValue = variableInfo.DefaultValue;
	}

	/// <summary>
	/// The type is the standard variable's own TypeVariable, and a null argument throws before any
	/// use.
	/// </summary>
	public static AdditionalOutputVariable FromStandardVariable(StandardVariableInfo standardVariableInfo)
	{
		if (standardVariableInfo == null)
		{
			throw new ArgumentNullException("standardVariableInfo");
		}
		return new AdditionalOutputVariable(standardVariableInfo, standardVariableInfo.TypeVariable);
	}

	/// <summary>
	/// For a remote variable the type is mapped, so a one-register INT32 becomes INT16 here.
	/// </summary>
	public static AdditionalOutputVariable FromRemoteVariable(RemoteNetworkVariableInfo remoteVariableInfo)
	{
		return new AdditionalOutputVariable(remoteVariableInfo, GetTypeFromRemoteVariable(remoteVariableInfo));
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

	/// <summary>
	/// The copy gets a new Guid but keeps the same wrapped description and the current type.
	/// </summary>
	public override BaseVariableInfo CloneWithNewId()
	{
		return new AdditionalOutputVariable(_variableInfo, VariableType);
	}
}
