/*
 * Connects the form presenter to the interface-module host for the RS-485 interface nodes in the
 * device settings tree. GetContextCommands builds menu commands whose handlers call the private
 * replace and remove methods. Those methods first drop the interface's variables through the
 * variable collection controller, then change and dispose tree nodes. Slot numbers come from the
 * RS-485 model infos: GetFreeSlotNumber picks an unused one within the device's slot count, and
 * OnSlotNumberSwaped moves a clashing node to the vacated number. The variable collection
 * controller and the function manager are created on first request and cached in fields.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;
using Jalmenex.General;
using ProgramRelayFBD.Managers;
using ProgramRelayFBD.Presenters;
using Nevron.UI.WinForm;

namespace ProgramRelayFBD
{
    internal sealed class InterfaceModuleHostAdapter : BaseHostAdapter, IModuleInterfaceHost
    {
        readonly DeviceSettingsPresenter _deviceSettingsPresenter;
        /// <summary>
        /// Filled by GetVariableCollectionController; both replace and remove go through that
        /// getter, so they never see it null.
        /// </summary>
        IVariableCollectionController _variableCollectionController;
        /// <summary>
        /// Cached by GetVariableFunctionManager; whichever branch runs first decides the function
        /// lists, and later calls return that same object.
        /// </summary>
        NetworkVariableFunctionManager _variableFunctionManager;
        public InterfaceModuleHostAdapter(FormPresenter host, DeviceSettingsPresenter deviceSettingsPresenter) : base(host)
        {
            _deviceSettingsPresenter = deviceSettingsPresenter;
        }

        #region IModuleInterfaceHost Members

        #region event ModelInfoEventHandler IModuleInterfaceHost Members

        /// <summary>
        /// When a node moves from oldNumber to newNumber, the first other RS-485 node in the same
        /// tree already on newNumber is moved to oldNumber. For example, if node A goes from slot 2
        /// to 5 and node B sits on 5, B ends on 2. Only the first match changes, and nodes without
        /// RS-485 model info are skipped.
        /// </summary>
        public void OnSlotNumberSwaped(INodeContainer sender, int oldNumber, int newNumber)
        {
            var firstNode = sender.GetTreeNode();
            if (firstNode == null) { throw new ArgumentException(); }
            // Wraps the root in a one-item array to walk the whole tree, excluding the sender's
            // own node so it is not matched against its own new number.
            var nodes = new[] { (NTreeNode)firstNode.RootParent }.GetAllTreeNodes().Where(item => item != firstNode);

            foreach (var node in nodes)
            {
                var tree = node as TreeNodeEx;
                if (tree != null)
                {
                    var rs485 = tree.ParamsContainer.GetModelInfo() as IRs485InterfaceInfo;
                    if (rs485 != null && newNumber == rs485.SlotNumber)
                    {
                        rs485.SlotNumber = oldNumber;
                        // Refreshes the node text so the tree shows the changed slot.
                        tree.ParamsContainer.UpdateTreeNodeText();
                        return;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Adds one replace subcommand for each module interface that can be both added and
        /// removed. If none qualifies, an empty array is returned, so neither the replace nor the
        /// remove command is offered.
        /// </summary>
        public NCommand[] GetContextCommands(TreeNodeEx ownerNode)
        {
            var result = new List<NCommand>();

            var conmandReplaceIface = new NCommand(new NCommandProperties { Text = Jalmenex.ExternalInterfaces.Properties.Resources.ReplaceInterface });
            conmandReplaceIface.Properties.ImageInfo.Image = Jalmenex.ExternalInterfaces.Properties.Resources.replace;

            foreach (var newInterface in _deviceSettingsPresenter.GetModuleInterfaces().Where(m => m.CanRemove && m.CanAdd))
            {
                var command = new NCommand(new NCommandProperties { Text = newInterface.GetTypeName() });
                command.Properties.ImageInfo.Image = newInterface.GetIcon();

                // Handler for a new command		
                command.Click += (sender, args) =>
                {
                    try
                    {
                        // Argument and invalid-operation errors become exclamation message boxes
                        // showing the base exception's message; other exception types are not
                        // caught here.
                        ReplaceInterface(newInterface, ownerNode);
                    }
                    catch (System.ArgumentException argException)
                    {
                        ShowMessage(argException.GetBaseException().Message, MessageBoxButtons.OK, NSystemImages.Exclamation);
                    }
                    catch (System.InvalidOperationException iException)
                    {
                        ShowMessage(iException.GetBaseException().Message, MessageBoxButtons.OK, NSystemImages.Exclamation);
                    }
                };
                conmandReplaceIface.Commands.Add(command);
            }
            
            //in case absent commands that can be added
            if (conmandReplaceIface.Commands.Count == 0) { return result.ToArray(); }
            
            result.Add(conmandReplaceIface);

            var conmandRemoveIface = new NCommand(new NCommandProperties { Text = Properties.Resources.RemoveInterface });
            conmandRemoveIface.Properties.ImageInfo.Image = Jalmenex.ExternalInterfaces.Properties.Resources.remove_device;
            // Only InvalidOperationException is caught, and its own message is shown rather than
            // the base exception's.
            conmandRemoveIface.Click += (sender, args) => { try { RemoveInterface(ownerNode); } catch (System.InvalidOperationException exception) { ShowMessage(exception.Message, MessageBoxButtons.OK, NSystemImages.Exclamation); } };                
            result.Add(conmandRemoveIface);

            return result.ToArray();
        }

        public IVariableCollectionController GetVariableCollectionController()
        {
            // Built from the project document and the device interface options on the first call,
            // then reused.
            return _variableCollectionController ??
                   (_variableCollectionController =
                    new Helper.NetworkVariableController(_host.View.GetProjectDocument(), _host.DeviceInterfacesOptions));
        }

        #region private methods
        /// <summary>
        /// Nodes without an NTreeNode parent are ignored. Variables are removed while the model
        /// info is still reachable, then child nodes are disposed before the node is detached and
        /// disposed.
        /// </summary>
        private void RemoveInterface(TreeNodeEx ownerNode)
        {
            var parentNode = ownerNode.Parent as NTreeNode;
            if (parentNode == null) { return; }
            GetVariableCollectionController().RemoveInterfaceInfo(ownerNode.ParamsContainer.GetModelInfo());
            ownerNode.GetAllChildTreeNodes().DisposeTreeNodes();
            parentNode.Nodes.Remove(ownerNode);
            ownerNode.Dispose();
        }

        /// <summary>
        /// Puts a node for newInterface at the old node's position and keeps its slot number. All
        /// checks throw before anything is removed: no interfaces node, no model info, or a
        /// non-RS-485 model leave the tree unchanged.
        /// </summary>
        private void ReplaceInterface(IInterfaceModule newInterface, TreeNodeEx oldTreeNode)
        {
            var interfacesNode = _deviceSettingsPresenter.GetTreeNodeFromContainer<Helper.DeviceInterfacesContainer>();
            if (interfacesNode == null) { throw new ArgumentNullException("interfacesNode", Properties.Resources.String575 + newInterface); }

            var treeNodeCollection = interfacesNode.Nodes;
            // The index is read before removal so the new node is inserted at the same position.
            var index = treeNodeCollection.IndexOf(oldTreeNode);

            var slotModelInfo = oldTreeNode.ParamsContainer.GetModelInfo();
            if (slotModelInfo == null) { throw new ArgumentException(Properties.Resources.String581); }

            var rs485ModelInfo = slotModelInfo as IRs485InterfaceInfo;
            if (rs485ModelInfo == null) { throw new InvalidOperationException(Properties.Resources.String576); }

            GetVariableCollectionController().RemoveInterfaceInfo(slotModelInfo);

            treeNodeCollection.Remove(oldTreeNode);
            oldTreeNode.Dispose();

            // The new model takes the old slot number, so the replacement occupies the same slot.
            var nodeContainer = newInterface.CreateNodeContainer(newInterface.CreateModel(rs485ModelInfo.SlotNumber));
            treeNodeCollection.Insert(index, nodeContainer.GetTreeNode());
        }
        #endregion

        #region IModuleInterfaceHost Members
        /// <summary>
        /// Collects the slot numbers of all RS-485 model infos, ignoring other infos, and passes
        /// them to GetFreeIndex with the device's slot count as the limit. If no free index is
        /// reported, an InvalidOperationException that includes the count is thrown.
        /// </summary>
        public uint GetFreeSlotNumber()
        {
            var freeSlot = _host.DeviceInterfacesOptions.GetAllModelInfos()
                .Select(item => new { obj = item, slotInfo = item as IRs485InterfaceInfo })
                .Where(a => a.slotInfo != null)
                .Select(a => (uint)a.slotInfo.SlotNumber);

            uint index;
            var count = (uint)this.GetDeviceDescription().SlotCount;
            if (freeSlot.GetFreeIndex(out index, count))
            {
                return index;
            }
            throw new InvalidOperationException(string.Format(Properties.Resources.SlotCountOverflow, count));
        }

        public NTreeNode GetSelectedTreeNode()
        {
            return _deviceSettingsPresenter.GetSelectedTreeNode();
        }

        public NetworkVariableFunctionManager GetVariableFunctionManager()
        {
            var deviceDescription = GetDeviceDescription();
            // With a Modbus master, its read and write function lists are used; otherwise the
            // manager gets empty lists.
            if (deviceDescription.MasterModbus != null)
            {
                return _variableFunctionManager ?? 
                    (_variableFunctionManager = new NetworkVariableFunctionManager(deviceDescription.MasterModbus.ReadFunctions, deviceDescription.MasterModbus.WriteFunctions));
            }

            return _variableFunctionManager ??
                   (_variableFunctionManager =
                    new NetworkVariableFunctionManager(new Jalmenex.ProgrammableRelay.Rs485ReadFunction[] { },
                                                       new Jalmenex.ProgrammableRelay.Rs485WriteFunction[] { }));
        }
        #endregion

        public object GetInterfaceDefaultSettings()
        {
            // Stored defaults are loaded and saved through Rs485InterfaceConfig and handed over
            // untyped.
            return Rs485InterfaceConfig.LoadConfig();
        }

        public void SetInterfaceDefaultSettings(object data)
        {
            Rs485InterfaceConfig.SaveConfig(data);
        }

        #endregion

        public CommandManager GetCommandManager()
        {
            return Program.CommandsManager;
        }
    }
}
