/*
 * Message output in which every informational or general message carries a title.
 */
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.InfrastructureLayer.Details;
internal interface IMessageAdapterWithTitle
{
	void WriteInformationMessage(string message, string title);
	void WriteMessage(string message, string title);
}
