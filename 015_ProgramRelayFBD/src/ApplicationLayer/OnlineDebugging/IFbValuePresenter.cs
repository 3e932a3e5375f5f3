/*
 * A presenter with a fixed flag, a string value, an edit call that returns bool, and a DebugValue
 * for each stack cell index.
 */
using System.Windows.Forms;
using ProgramRelayFBD.DomainLayer.OnlineDebugging;

namespace ProgramRelayFBD.ApplicationLayer.OnlineDebugging;

public interface IFbValuePresenter
{
    bool IsFixedValue { get; set; }
    string Value { get; }

    bool ChangeValue(IWin32Window parent);
    DebugValue GetDebugValue(int stackCellIndex);
}
