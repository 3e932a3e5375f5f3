/*
 * Shows a selectable element in the property view.
 */
using System.Windows.Forms;
using Jalmenex.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD
{
    public interface IObjectPropertyView
    {
        void SelectElement(ISelectableElement selectableElement);
    }
}
