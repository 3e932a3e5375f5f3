/*
 * A presenter over an array's raw byte values, with fixation state, value editing under a parent
 * window, and conversion to an ArrayDebugValue.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using ProgramRelayFBD.DomainLayer.OnlineDebugging;

namespace ProgramRelayFBD.ApplicationLayer.OnlineDebugging;

public interface IFbArrayValuePresenter
{
    byte[] Values { get; }
    /// <summary>
    /// The nullable bool can hold a third state besides true and false.
    /// </summary>
    bool? IsFixedValue { get; set; }
    IEnumerable<bool> FixationByValues { get; set; }

    bool ChangeValue(IWin32Window parent);
    ArrayDebugValue GetDebugValue();

    void UpdateWriteDebuggingCommandsAfterApply();
}
