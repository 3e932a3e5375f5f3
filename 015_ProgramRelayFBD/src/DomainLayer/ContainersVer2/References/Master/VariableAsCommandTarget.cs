/*
 * Value object for a remote variable model used as a command target; equality follows the wrapped
 * model, and a null model throws.
 */
using DomainTemplates;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.References.Master;

public sealed class VariableAsCommandTarget : ValueObject<VariableAsCommandTarget>
{
	private readonly RemoteVariableModel _variableModel;

	public Guid VariableModelUId => _variableModel.UniqueId;

	public VariableAsCommandTarget(RemoteVariableModel variableModel)
	{
		_variableModel = variableModel ?? throw new ArgumentNullException("variableModel");
	}

	protected override IEnumerable<object> GetEqualityAttributes()
	{
		yield return _variableModel;
	}

	/// <summary>
	/// Joins the device name and the variable name, so device "Pump" and variable "Speed" give
	/// "Pump-&gt;Speed".
	/// </summary>
	internal string GetPath()
	{
		return _variableModel.DeviceModelInfo.Name + "->" + _variableModel.Name;
	}
}
