// Stands in for the maker's master Modbus module (MasterModbus.Main.dll), which the program loads by
// file name from its own folder for a device whose family has the master Modbus container
// (MasterModbusModuleLoader), initializes with its MasterModbusHost and whose node it puts into the
// device settings tree. Only what the program calls: Initialize and CreateNodeContainer; the node
// shows a plain panel of the master's slave devices and their variables, worked through the host's
// own commands.
using System.Drawing;
using System.Windows.Forms;
using CommandProcessor;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.BoundaryObjects;
using Jalmenex.ExternalInterfaces.Interfaces;
using Nevron.UI.WinForm.Controls;

namespace MasterModbus.Main
{
    public sealed class MasterModule : IModule
    {
        private IModuleHost _host;

        public void Initialize(IModuleHost host) => _host = host;

        public INodeContainer CreateNodeContainer(IModelInfo model = null) => new MasterNodeContainer(_host);

        public IModelInfo CreateModel(DeviceInfo deviceInfo) => null;

        public string GetTypeName() => MasterNodeContainer.Title;

        public Image GetIcon() => null;
    }

    /// <summary>
    /// The master's node of the settings tree: its panel sends the host's commands at once, so there
    /// is nothing to take or check when the settings close.
    /// </summary>
    public sealed class MasterNodeContainer : INodeContainer
    {
        public const string Title = "Мастер Modbus";

        private readonly MasterView _view;
        private readonly NTreeNode _treeNode;

        public MasterNodeContainer(IModuleHost host)
        {
            _view = new MasterView((ICommandProcessor)host, host);
            _treeNode = new TreeNodeEx(this, new NCommand[0]) { Text = Title };
        }

        public Control TopControl => null;

        public Control Content => _view;

        public void UpdateTreeNodeText() { }

        public NTreeNode GetTreeNode() => _treeNode;

        public IModelInfo GetModelInfo() => null;

        public void UpdateModelFromParameters(out string error) => error = string.Empty;

        public ValidationResult ValidateData() => ValidationResult.Success;

        public void Dispose() => _view.Dispose();
    }
}
