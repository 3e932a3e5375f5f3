/*
 * Asynchronous analytics sink: a setup step, categorised text events and exception reports.
 */
using System;
using System.Threading.Tasks;

namespace ProgramRelayFBD.Analytics
{
	public interface IAnalytics
	{
		Task Setup();
		Task SendEvent(string category, string data);
		Task SendExceptionInfo(Exception e);
	}
}
