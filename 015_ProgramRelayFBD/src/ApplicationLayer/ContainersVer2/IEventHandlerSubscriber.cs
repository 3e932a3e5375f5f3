/*
 * Registers event handlers and returns the registrations as disposables.
 */
using System.Collections.Generic;
using System;


namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
	public interface IEventHandlerSubscriber
	{
		IEnumerable<IDisposable> RegisterEventHandlers();
	}
}
