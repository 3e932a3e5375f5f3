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

        /// <summary>
        /// Takes into the model the values of its device parameters that were read from the
        /// device, and shows them; error tells which values could not be taken, or is empty.
        /// </summary>
        void UpdateModelFromParameters(out string error);

        ValidationResult ValidateData();
    }
}
