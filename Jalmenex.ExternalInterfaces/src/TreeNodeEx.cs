using System.Collections.Generic;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces.Interfaces;

namespace Jalmenex.ExternalInterfaces
{
    /// <summary>
    /// Node of the device settings tree: knows the container that shows it and the commands of its
    /// context menu.
    /// </summary>
    public class TreeNodeEx : NTreeNode
    {
        public TreeNodeEx(INodeContainer paramsContainer, IEnumerable<NCommand> contextCommands)
        {
            ParamsContainer = paramsContainer;
            ContextCommands = new List<NCommand>(contextCommands);
        }

        public INodeContainer ParamsContainer { get; }

        public List<NCommand> ContextCommands { get; }
    }
}
