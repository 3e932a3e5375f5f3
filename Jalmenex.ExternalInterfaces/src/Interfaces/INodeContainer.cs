using System;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;

namespace Jalmenex.ExternalInterfaces.Interfaces
{
    /// <summary>
    /// A node of the device settings tree with the controls that show it.
    /// </summary>
    public interface INodeContainer : IDisposable
    {
        /// <summary>
        /// Control shown above the content, or null.
        /// </summary>
        Control TopControl { get; }

        Control Content { get; }

        void UpdateTreeNodeText();

        NTreeNode GetTreeNode();

        IModelInfo GetModelInfo();

        ValidationResult ValidateData();
    }
}
