/*
 * Serializable abstract variable-info base that adds no members and forwards either a unique id or
 * a snapshot to the matching base constructor.
 */
namespace ProgramRelayFBD;

using System.ComponentModel.DataAnnotations;

using DomainLayer.Helper;
using DomainLayer.VariableDescriptors;

using Modbus;

[System.Serializable]
public abstract class StandardVariableInfo : BaseVariableInfo
{
	protected StandardVariableInfo( System.Guid variableUniqueId ) : base( variableUniqueId ) { }
	protected StandardVariableInfo( VariableSnapshot snapshot ) : base( snapshot ) { }
}
