/*
 * Serves the device settings tree for interface modules. It builds the context menu that replaces
 * or removes an interface node. It keeps slot numbers unique when one interface takes another's
 * slot. It answers slot, Modbus address and variable function queries from the project's device
 * options and the device description. Replacing or removing an interface first drops its variable
 * information through the network variable controller, then changes the tree nodes. The controller
 * and the function manager are created on first use and reused afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.BoundaryObjects;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;
using Jalmenex.MessageBox;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Interfaces;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.BoundaryDataObjects;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.InfrastructureLayer.Adapters.DeviceSettings;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    internal sealed class InterfaceModuleHostAdapter : BaseHostAdapter, IModuleInterfaceHost
    {
        private readonly DeviceSettingsPresenter _deviceSettingsPresenter;
        /// <summary>
        /// Created on the first call to GetVariableCollectionController; use that method instead of
        /// reading the field.
        /// </summary>
        private IVariableCollectionController _variableCollectionController;
        /// <summary>
        /// Created on the first call to GetVariableFunctionManager, which decides its read and
        /// write functions once.
        /// </summary>
        private NetworkVariableFunctionManager _variableFunctionManager;
        private readonly GetFreeModbusAddressService _getFreeModbusAddressService;
        private readonly IReformatDeviceTemplatesService _reformatDeviceTemplatesService;
        private readonly IVariableReferenceService _variableReferenceService;

        public InterfaceModuleHostAdapter(FormPresenter host,
                                          DeviceSettingsPresenter deviceSettingsPresenter,
                                          IProjectSettingsModelRepository projectSettingsModelRepo,
                                          IReformatDeviceTemplatesService reformatDeviceTemplatesService,
                                          IVariableReferenceService variableReferenceService)
            : base(host, projectSettingsModelRepo)
        {
            _deviceSettingsPresenter = deviceSettingsPresenter;
            _reformatDeviceTemplatesService = reformatDeviceTemplatesService 
                                            ?? throw new ArgumentNullException(nameof(reformatDeviceTemplatesService));
            _variableReferenceService = variableReferenceService;
            _getFreeModbusAddressService = new GetFreeModbusAddressService();
        }

        /// <summary>
        /// When the sender's node takes a slot number already held by another RS-485 interface,
        /// that interface receives the sender's old number, so the two swap. Example: A moves from
        /// slot 0 to slot 2 while B holds slot 2; B gets slot 0 and its tree text is refreshed.
        /// Only the first match is changed.
        /// </summary>
        public void OnSlotNumberSwaped(INodeContainer sender, int oldNumber, int newNumber)
        {
            var root = sender.GetTreeNode();
            // A sender without a tree node cannot be located in the tree, so this is rejected.
            if (root == null)
                throw new ArgumentException();

            // Searches every node under the top-level parent except the sender's own node, so the
            // sender never matches itself.
            var nodes = new[] { root.RootParent }.GetAllTreeNodes()
                                                .Where(item => item != root);

            foreach (var node in nodes)
            {
                if (node is not TreeNodeEx nodeEx) continue;
                if (nodeEx.ParamsContainer.GetModelInfo() is not IRs485InterfaceInfo inputModel) continue;

                if (newNumber != inputModel.SlotNumber) continue;
                inputModel.SlotNumber = oldNumber;
                nodeEx.ParamsContainer.UpdateTreeNodeText();

                break;
            }
        }

        /// <summary>
        /// Returns a replace submenu with one entry per module that can be both added and removed,
        /// followed by a remove command. If no module qualifies, the array is empty, so removal is
        /// offered only together with replacement.
        /// </summary>
        public NCommand[] GetContextCommands(TreeNodeEx ownerNode)
        {
            var commands = new List<NCommand>();

            var menu = new NCommand(new NCommandProperties { Text = Jalmenex.ExternalInterfaces.Properties.Resources.ReplaceInterface });
            menu.Properties.ImageInfo.Image = Jalmenex.ExternalInterfaces.Properties.Resources.replace;
            var interfaces = _deviceSettingsPresenter.GetModuleInterfaces().Where(m => m.CanRemove && m.CanAdd);
            foreach (var module in interfaces)
            {
                var menuItem = new NCommand(new NCommandProperties { 
                    Text = module.GetTypeName() });
                menuItem.Properties.ImageInfo.Image = module.GetIcon();
                // Argument and invalid-operation errors from replacing are shown as an exclamation
                // message instead of propagating out of the click handler.
                menuItem.Click += (_, _) =>
                {
                    try
                    {
                        ReplaceInterface(module, ownerNode);
                    }
                    catch (ArgumentException e)
                    {
                        ShowMessage(e.GetBaseException().Message, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation);
                    }
                    catch (InvalidOperationException e)
                    {
                        ShowMessage(e.GetBaseException().Message, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation);
                    }
                };

                menu.Commands.Add(menuItem);
            }


            if (menu.Commands.Count == 0)
                return commands.ToArray();
            commands.Add(menu);

            menu = new NCommand(new NCommandProperties { Text = ProgramRelayFBD.Properties.Resources.RemoveInterface });
            menu.Properties.ImageInfo.Image = Jalmenex.ExternalInterfaces.Properties.Resources.remove_device;
            menu.Click += (_, _) =>
            {
                try
                {
                    RemoveInterface(ownerNode);
                }
                catch (InvalidOperationException e)
                {
                    ShowMessage(e.Message, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation);
                }
            };
            commands.Add(menu);

            return commands.ToArray();
        }

        /// <summary>
        /// Built from the project document current at the first call; later calls return that same
        /// instance.
        /// </summary>
        public IVariableCollectionController GetVariableCollectionController()
        {
            return _variableCollectionController ??= new NetworkVariableController(_host.View.GetProjectDocument(), _projectSettingsModelRepo, _variableReferenceService);
        }

        /// <summary>
        /// A node whose parent is not an NTreeNode is left untouched. Otherwise its variable
        /// information is removed first, then its child nodes are disposed, and the node itself is
        /// removed and disposed.
        /// </summary>
        private void RemoveInterface(TreeNodeEx ownerNode)
        {
            if (ownerNode.Parent is not NTreeNode parentNode)
            {
                return;
            }

            GetVariableCollectionController().RemoveInterfaceInfo(ownerNode.ParamsContainer.GetModelInfo());

            ownerNode.GetAllChildTreeNodes(false).DisposeTreeNodes();
            parentNode.Nodes.Remove(ownerNode);
            ownerNode.Dispose();
        }

        /// <summary>
        /// Swaps an interface node for a new module at the same position and slot number. The old
        /// model must exist and be a Modbus protocol interface.
        /// </summary>
        private void ReplaceInterface(IInterfaceModule newInterface, TreeNodeEx oldTreeNode)
        {
            var containerNode = _deviceSettingsPresenter.GetTreeNodeFromContainer<DeviceInterfacesContainer>();
            if (containerNode is null)
                throw new ArgumentNullException(nameof(newInterface), ProgramRelayFBD.Properties.Resources.String575 + newInterface);

            var treeNodes = containerNode.Nodes;
            var index = treeNodes.IndexOf(oldTreeNode);
            var oldModel = oldTreeNode.ParamsContainer.GetModelInfo();
            if (oldModel is null)
                throw new ArgumentException(ProgramRelayFBD.Properties.Resources.String581);
            if (oldModel is not IModbusProtocolInterfaceInfo oldModel1)
                throw new InvalidOperationException(ProgramRelayFBD.Properties.Resources.String576);

            // A module with a fixed slot may only replace an interface already in that slot. The
            // message shows the slot counting from 1, so fixed slot 1 reads as 2.
            if (newInterface.HasFixedSlotNumber && newInterface.FixedSlotNumber != oldModel1.SlotNumber)
                throw new InvalidOperationException(string
                    .Format(ProgramRelayFBD.Properties.Resources.ShouldChangeSlotNumberBeforeSlotSwap,
                        newInterface.GetTypeName(), newInterface.FixedSlotNumber + 1));

            // Variable information goes before the old node is removed, while its model is still
            // in hand.
            GetVariableCollectionController().RemoveInterfaceInfo(oldModel);
            treeNodes.Remove(oldTreeNode);
            oldTreeNode.Dispose();

            // The new model reuses the old slot number, so replacing never changes the slot.
            var model = new Jalmenex.ExternalInterfaces.BoundaryObjects.DeviceInfo(oldModel1.SlotNumber);

            var controller = newInterface.CreateNodeContainer(newInterface.CreateModel(model));

            // The new node is inserted where the old one was and then selected.
            treeNodes.Insert(index, controller.GetTreeNode());
            controller.GetTreeNode().Selected = true;
        }


        /// <summary>
        ///     <inheritdoc />
        /// </summary>
        public Result<uint> GetFreeSlotNumber()
        {
            // Collects the slots used by all Modbus protocol interfaces and looks for a free one,
            // with the device's slot count as the limit. If none is found, the failure message
            // includes that count.
            var existSlotNumbers = _host.GetDeviceOptions<IModbusProtocolInterfaceInfo>()
                                        .Select(item => (uint)item.SlotNumber);
            var count = (uint)GetDeviceDescription().SlotCount;
            return existSlotNumbers.GetFreeIndex(out var slotNumber, count)
                ? Result<uint>.Success(slotNumber)
                : Result<uint>.Failure(string.Format(ProgramRelayFBD.Properties.Resources.SlotCountOverflow, count));
        }

        /// <summary>
        ///     <inheritdoc />
        /// </summary>
        public bool IsSlotOccupied(uint slotNumber)
        {
            // True if any Modbus protocol interface in the device options uses this slot number.
            return _host.GetDeviceOptions<IModbusProtocolInterfaceInfo>()
                        .Select(item => (uint)item.SlotNumber)
                        .Any(item => item == slotNumber);
        }

        /// <summary>
        ///     <inheritdoc />
        /// </summary>
        public NetworkVariableFunctionManager GetVariableFunctionManager()
        {
            // The first call decides the function lists. A device without a Modbus master gets
            // empty read and write lists. Later calls return the cached manager whatever the
            // current description says.
            var deviceDescription = GetDeviceDescription();
            var masterModbus = deviceDescription.MasterModbus;
            if (masterModbus != null)
            {
                return _variableFunctionManager ??= new NetworkVariableFunctionManager(
                    masterModbus.ReadFunctions, masterModbus.WriteFunctions);
            }
            return _variableFunctionManager ??= new NetworkVariableFunctionManager(
                Array.Empty<Rs485ReadFunction>(),
                Array.Empty<Rs485WriteFunction>());
        }

        /// <summary>
        ///     <inheritdoc />
        /// </summary>
        public object GetInterfaceDefaultSettings()
        {
            // Loads the stored default RS-485 interface settings.
            return Rs485InterfaceConfig.LoadConfig();
        }

        /// <summary>
        ///     <inheritdoc />
        /// </summary>
        public void SetInterfaceDefaultSettings(object data)
        {
            // Saves the given data as the default RS-485 interface settings.
            Rs485InterfaceConfig.SaveConfig(data);
        }

        /// <summary>
        ///     <inheritdoc />
        /// </summary>
        public bool GetFreeModbusAddress(IRs485DeviceInfo deviceModel, VariableType variableType,
            IEnumerable<StorageDescription> storages, out uint register, out uint bit)
        {
            // Gathers the device's RS-485 variables as network variable data so that occupied
            // addresses are skipped. Client-mode devices use the remote-device search, and all
            // other modes use the self-device search. The register and bit come back through the
            // out parameters.
            var variables = deviceModel.GetDeviceVariables()
                                       .OfType<IRs485VariableInfo>()
                                       .Select(NetworkVariableData.FromRs485Variable);
            return deviceModel.Mode == Rs485Mode.Client
                ? _getFreeModbusAddressService.GetForRemoteDevice(variableType, variables, storages, out register, out bit)
                : _getFreeModbusAddressService.GetForSelfDevice(variableType, variables, storages, out register, out bit);
        }

        public string GetInitialNetDeviceLocalDirectory()
        {
            // Returns the current brand's local folder for network device files.
            return Brand.Current.LocalNetDevicesPath;
        }

        public System.Threading.Tasks.Task<IEnumerable<string>> RunDeviceTemplateConverter(IEnumerable<string> fileNames)
        {
            // Conversion is passed straight to the device template reformatting service.
            return _reformatDeviceTemplatesService.ConvertFiles(fileNames);
        }
    }
}
