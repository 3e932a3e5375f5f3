/*
 * Contract for showing the value-editing dialog over a parent window and returning its result.
 */
using System.Windows.Forms;

namespace ProgramRelayFBD.ApplicationLayer.OnlineDebugging
{
    public interface IChangeFbValueService
    {
        DialogResult ShowView(FbValueViewModel currentValue, IWin32Window parent);
    }
}
