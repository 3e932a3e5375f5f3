/*
 * Domain event that carries the variable model just removed from a remote slave device's variable
 * list.
 */
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Master
{
	public class RemoteVariableModelRemovedEvent : DomainEvent
	{
		public RemoteVariableModel Model { get; }

		public RemoteVariableModelRemovedEvent(RemoteVariableModel model)
		{
			Model = model;
		}
	}
}
