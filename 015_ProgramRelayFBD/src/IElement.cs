/*
 * Declares one parameterless InitializeElement hook through which elements run their own setup; it
 * takes no arguments and returns nothing.
 */
using System.Security;
using System.Windows.Forms;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.Dom;
using Nevron.UI;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Drawing;
using Jalmenex.Compiling.Export;
using Jalmenex.Compiling;
using Nevron.UI.WinForm.Controls;

namespace ProgramRelayFBD
{
    public interface IElement
    {
        void InitializeElement();
    }
}
