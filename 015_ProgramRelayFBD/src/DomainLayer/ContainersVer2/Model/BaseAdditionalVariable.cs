/*
 * Base for variables that mirror another variable description under a new identity and live only
 * in input or output storage. It keeps the type locally, refuses reference tracking, and creates
 * its program variable lazily on first request. Subclasses supply the name and the retain flag.
 */
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using ProgramRelayFBD.Helper;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Model;

public abstract class BaseAdditionalVariable : BaseVariableInfo
{
	public StorageType StorageType { get; }

	internal Guid LinkedVariableUId { get; }

	protected VariableType VariableType { get; set; }

	protected BaseAdditionalVariable(Guid variableUniqueId, Guid linkedVariableUniqueId, VariableType variableType, StorageType storageType)
		: base(variableUniqueId)
	{
		if (storageType != StorageType.INPUT && storageType != StorageType.OUTPUT)
		{
			throw new ArgumentException("storageType");
		}
		StorageType = storageType;
		VariableType = variableType;
		LinkedVariableUId = linkedVariableUniqueId;
	}

	public override bool IsVirtual
	{
		get
		{
			return false;
		}
	}

	protected override VariableType GetVariableType()
	{
		return VariableType;
	}

	protected override void SetVariableType(VariableType variableType)
	{
		VariableType = variableType;
	}

	public override void AddVariableReference(BaseReferenceToVariableDescriptor reference)
	{
		throw new NotSupportedException();
	}

	public override IEnumerable<BaseReferenceToVariableDescriptor> GetReferences()
	{
		yield break;
	}

	public override BaseVariable GetRealVariable(ProgramCode program)
	{
		// Once an index is stored, later calls fetch that variable instead of allocating another
		// index; -1 means no index has been allocated yet.
		if (_indexVariable != -1)
		{
			return program.GetVariable(_indexVariable);
		}
		_indexVariable = program.GetNextIndexVariable();
		return program.CreateVariable(_indexVariable, VariableType, StorageType);
	}

	protected static VariableType GetTypeFromRemoteVariable(RemoteNetworkVariableInfo remoteVariable)
	{
		VariableType result;
		switch (remoteVariable.TypeVariable)
		{
		case VariableType.BOOL:
			result = VariableType.BOOL;
			break;
		case VariableType.FLOAT:
			result = VariableType.FLOAT;
			break;
		// An INT32 remote variable narrows by register count: one register gives INT16, two give
		// INT32, and any other count throws. BOOL and FLOAT pass through unchanged, and every
		// other type throws.
		case VariableType.INT32:
		{
			switch (remoteVariable.VariableModel.GetRegisterCount())
			{
			case 1:
				result = VariableType.INT16;
				break;
			case 2:
				result = VariableType.INT32;
				break;
			default:
				throw new NotSupportedException();
			}
			break;
		}
		default:
			throw new NotSupportedException();
		}
		return result;
	}
}
