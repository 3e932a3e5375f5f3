using System.Windows.Forms;
using System.Windows.Forms.Integration;
using Jalmenex.InterfaceLora.Infrastructure.Details.Views;

namespace Jalmenex.InterfaceLora.Infrastructure.Details
{
    /// <summary>
    /// Makes the title bar that the host shows above the parameters of a node.
    /// </summary>
    internal sealed class ParametersDescriptionViewFactory
    {
        public ElementHost CreateView(string title)
        {
            return new ElementHost
            {
                Dock = DockStyle.Top,
                Height = 32,
                Child = new ParametersDescriptionView(title)
            };
        }
    }
}
