/*
 * Delegate for value-changed events that takes a source and EventArgs.
 */
namespace ProgramRelayFBD
{
	public delegate void ValueChangedEventHandler(object source, System.EventArgs args);
}
