/*
 * Delegate type for events that carry simulation arguments.
 */
using System.Windows.Forms;
using Jalmenex.Relay.Loader;
using Nevron.Dom;
using Nevron.Collections;

namespace ProgramRelayFBD
{	
    public delegate void SimulatorEventHandler(object source, SimulationEventArgs args);
}
