/*
 * Kinds of variables, stored as a byte. Each kind names a TypeConverter info type and a display
 * name key. None is 0 and hidden, and Network and Remote share one display name.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.Models;

namespace ProgramRelayFBD
{
	public enum VariableMetaType : byte
	{
		[TypeConverter(typeof(EmptyVariableInfo))]
		[Browsable(false)]
		None = 0,
		[TypeConverter(typeof(ServiceVariableInfo))]
		[Display(Name = "String655")]
		Service = 1,
		[TypeConverter(typeof(VariableInfo))]
		[Display(Name = "DefaultVariables")]
		Ram = 2,
		[TypeConverter(typeof(NetworkVariableInfo))]
		[Display(Name = "NetworkVariables")]
		Network = 3,
		[TypeConverter(typeof(RemoteNetworkVariableInfo))]
		[Display(Name = "NetworkVariables")]
		Remote = 4
	}
}
