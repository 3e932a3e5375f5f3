using Nevron.UI.WinForm.Controls;

namespace Jalmenex.ExternalInterfaces.Interfaces
{
    /// <summary>
    /// What the host offers to the modules that it loads.
    /// </summary>
    public interface IModuleHost : IShowingMessage
    {
        /// <summary>
        /// Commands that the host adds to the context menu of the given node.
        /// </summary>
        NCommand[] GetContextCommands(TreeNodeEx ownerNode);
    }
}
