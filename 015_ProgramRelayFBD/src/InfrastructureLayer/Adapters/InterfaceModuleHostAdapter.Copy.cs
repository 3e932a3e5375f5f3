/*
 * Hosts the device's communication interface modules in the settings tree. It builds the
 * right-click commands that replace or remove an interface node and keeps RS-485 slot numbers
 * unique when one is changed. It also answers module queries about free slots, free Modbus
 * addresses, read/write functions and default interface settings. Replacing and removing go
 * through the lazily created variable controller first, so an interface's variables are dropped
 * before its tree node is disposed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ExternalInterfaces.BoundaryObjects;
using Jalmenex.ProgrammableRelay.Interfaces;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.DeviceSettings;
using ProgramRelayFBD.Properties;
using Jalmenex.ProgrammableRelay;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using Jalmenex.General;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.BoundaryDataObjects;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.BusinessRules;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    internal sealed class InterfaceModuleHostAdapter : BaseHostAdapter,
        IModuleInterfaceHost,
        IModuleHost,
        IShowingMessage,
        IDeviceDescriptor,
        ISelectVariableDescriptor,
        IDeviceTemplateHost
    {
        private readonly DeviceSettingsPresenter _deviceSettingsPresenter;
        /// <summary>
        /// Created on the first call to GetVariableCollectionController and reused afterwards; the
        /// function manager below is cached the same way.
        /// </summary>
        private IVariableCollectionController _variableCollectionController;
        private NetworkVariableFunctionManager _variableFunctionManager;
        private readonly GetFreeModbusAddressService _getFreeModbusAddressService;
        private readonly IReformatDeviceTemplatesService _reformatDeviceTemplatesService;
        private readonly IVariableReferenceService _variableReferenceService;

        public InterfaceModuleHostAdapter(FormPresenter host, DeviceSettingsPresenter deviceSettingsPresenter,
            IProjectSettingsModelRepository projectSettingsModelRepo,
            IReformatDeviceTemplatesService reformatDeviceTemplatesService,
            IVariableReferenceService variableReferenceService)
            : base(host, projectSettingsModelRepo)
        {
            _deviceSettingsPresenter = deviceSettingsPresenter;
            _reformatDeviceTemplatesService = reformatDeviceTemplatesService ??
                                              throw new ArgumentNullException(nameof(reformatDeviceTemplatesService));
            _variableReferenceService = variableReferenceService;
            _getFreeModbusAddressService = new GetFreeModbusAddressService();
        }

        /// <summary>
        /// Called after the sender's slot changed from oldNumber to newNumber. It gives the old
        /// number to the one other interface that already held newNumber, so the two swap. For
        /// example, moving an interface from slot 1 to slot 3 moves the interface at slot 3 to slot
        /// 1.
        /// </summary>
        public void OnSlotNumberSwaped(INodeContainer sender, int oldNumber, int newNumber)
        {
            var root = sender.GetTreeNode();
            if (root == null)
            {
                throw new ArgumentException();
            }

            // Searches every node under the top parent except the sender's own node.
            var items = new[] {(NTreeNode) root.RootParent }
                .GetAllTreeNodes()
                .Where(item => item != root);
            foreach (var item in items)
            {
                if (item is not TreeNodeEx treeNodeEx)
                {
                    continue;
                }

                if (treeNodeEx.ParamsContainer.GetModelInfo() is not IRs485InterfaceInfo interfaceInfo 
                    || newNumber != interfaceInfo.SlotNumber)
                {
                    continue;
                }

                // Only the first match is changed, and its node text is refreshed to show the new
                // slot.
                interfaceInfo.SlotNumber = oldNumber;
                treeNodeEx.ParamsContainer.UpdateTreeNodeText();
                return;
            }
        }

        /// <summary>
        /// Builds the interface node's context menu. The "Replace interface" submenu has one entry
        /// per module that can be both added and removed. ArgumentException and
        /// InvalidOperationException from replacing or removing are shown as warning messages
        /// instead of propagating.
        /// </summary>
        public NCommand[] GetContextCommands(TreeNodeEx ownerNode)
        {
            var result = new List<NCommand>();
            var command = new NCommand(new NCommandProperties
                { Text = Jalmenex.ExternalInterfaces.Properties.Resources.ReplaceInterface });
            command.Properties.ImageInfo.Image = Jalmenex.ExternalInterfaces.Properties.Resources.replace;
            var interfaces =
                _deviceSettingsPresenter
                    .GetModuleInterfaces()
                    .Where(m => m.CanRemove && m.CanAdd);
            foreach (var inter in interfaces)
            {
                var item = new NCommand(new NCommandProperties { Text = inter.GetTypeName() });
                item.Properties.ImageInfo.Image = inter.GetIcon();
                var newInterface = inter;
                item.Click += (_, _) =>
                {
                    try
                    {
                        ReplaceInterface(newInterface, ownerNode);
                    }
                    catch (ArgumentException exception)
                    {
                        ShowMessage(exception.GetBaseException().Message,
                            imageType: JalmenexSystemImages.Exclamation);
                    }
                    catch (InvalidOperationException exception)
                    {
                        ShowMessage(exception.GetBaseException().Message,
                            imageType: JalmenexSystemImages.Exclamation);
                    }
                };

                command.Commands.Add(item);
            }

            // With no replacement candidates the menu is empty, so the remove command is left out
            // as well.
            if (command.Commands.Count == 0)
            {
                return result.ToArray();
            }

            result.Add(command);
            command = new NCommand(new NCommandProperties { Text = Resources.RemoveInterface });
            command.Properties.ImageInfo.Image =
                Jalmenex.ExternalInterfaces.Properties.Resources.remove_device;
            command.Click += (_, _) =>
            {
                try
                {
                    RemoveInterface(ownerNode);
                }
                catch (InvalidOperationException exception)
                {
                    ShowMessage(exception.Message, imageType: JalmenexSystemImages.Exclamation);
                }
            };

            result.Add(command);
            return result.ToArray();
        }

        /// <summary>
        /// Built once with the project document current at the first call; later calls reuse that
        /// instance.
        /// </summary>
        public IVariableCollectionController GetVariableCollectionController()
        {
            return _variableCollectionController ?? (_variableCollectionController =
                new NetworkVariableController(_host.View.GetProjectDocument(), _projectSettingsModelRepo, 
                    _variableReferenceService));
        }

        /// <summary>
        /// Nodes without an NTreeNode parent are left untouched.
        /// </summary>
        private void RemoveInterface(TreeNodeEx ownerNode)
        {
            if (ownerNode.Parent is not NTreeNode parentTreeNode)
            {
                return;
            }

            // The variables are removed first, then the child nodes and the node itself are
            // disposed.
            GetVariableCollectionController().RemoveInterfaceInfo(ownerNode.ParamsContainer.GetModelInfo());
            ownerNode.GetAllChildTreeNodes().DisposeTreeNodes();
            parentTreeNode.Nodes.Remove(ownerNode);
            ownerNode.Dispose();
        }

        /// <summary>
        /// Swaps an interface node for a new module at the same position and slot. All checks run
        /// before anything is removed, so a rejected swap leaves the tree and variables as they
        /// were.
        /// </summary>
        private void ReplaceInterface(IInterfaceModule newInterface, TreeNodeEx oldTreeNode)
        {
            var topParentTreeNode = _deviceSettingsPresenter
                .GetTreeNodeFromContainer<DeviceInterfacesContainer>();
            if (topParentTreeNode == null)
            {
                throw new ArgumentNullException(nameof(newInterface), $"{Resources.String575}{newInterface}");
            }

            var collection = topParentTreeNode.Nodes;
            var oldNodeIndex = collection.IndexOf(oldTreeNode);
            var oldInfo = oldTreeNode.ParamsContainer.GetModelInfo();
            if (oldInfo == null)
            {
                throw new ArgumentException(Resources.String581);
            }

            // Only Modbus-protocol interfaces carry the slot number needed to place the
            // replacement.
            if (oldInfo is not IModbusProtocolInterfaceInfo info)
            {
                throw new InvalidOperationException(Resources.String576);
            }

            // A module tied to a fixed slot can only take that slot. The message shows the slot
            // one-based, so fixed slot 0 is shown as 1.
            if (newInterface.HasFixedSlotNumber && newInterface.FixedSlotNumber != info.SlotNumber)
            {
                throw new InvalidOperationException(string.Format(Resources.ShouldChangeSlotNumberBeforeSlotSwap,
                    newInterface.GetTypeName(), newInterface.FixedSlotNumber + 1));
            }

            GetVariableCollectionController().RemoveInterfaceInfo(oldInfo);
            collection.Remove(oldTreeNode);
            oldTreeNode.Dispose();
            // The new model is built with the old slot number, and its node is inserted at the old
            // node's index and selected.
            var container = newInterface.CreateNodeContainer(
                ((IModelFactory)newInterface).CreateModel(new DeviceInfo(info.SlotNumber)));
            collection.Insert(oldNodeIndex, container.GetTreeNode());

            container.GetTreeNode().Selected = true;
        }

        /// <summary>
        /// Collects the slot numbers used by the device's Modbus interfaces and asks for a free
        /// index within the device's slot count. If none is found, it returns a failure naming that
        /// count.
        /// </summary>
        public Result<uint> GetFreeSlotNumber()
        {
            var curDeviceSlots = _host.GetDeviceOptions<IModbusProtocolInterfaceInfo>()
                .Select(item => (uint)item.SlotNumber);
            var deviceSlotCount = (uint)GetDeviceDescription().SlotCount;
            if (!curDeviceSlots.GetFreeIndex(out var index, deviceSlotCount))
            {
                return Result<uint>.Failure(string.Format(Resources.SlotCountOverflow, deviceSlotCount));
            }

            return Result<uint>.Success(index);
        }

        /// <summary>
        /// True when any current Modbus interface already uses the given slot.
        /// </summary>
        public bool IsSlotOccupied(uint slotNumber)
        {
            var curDeviceSlots = _host.GetDeviceOptions<IModbusProtocolInterfaceInfo>()
                .Select(item => (uint) item.SlotNumber);
            return curDeviceSlots.Any(item => item == slotNumber);
        }

        /// <summary>
        /// The first call fixes the result. A device with a Modbus master description supplies its
        /// read and write functions; otherwise the manager gets empty lists.
        /// </summary>
        public NetworkVariableFunctionManager GetVariableFunctionManager()
        {
            var description = GetDeviceDescription();
            var modbus = description.MasterModbus;
            if (modbus != null)
            {
                return _variableFunctionManager ??= new NetworkVariableFunctionManager(
                    modbus.ReadFunctions, modbus.WriteFunctions);
            }

            return _variableFunctionManager ?? (_variableFunctionManager = new NetworkVariableFunctionManager(
                new Rs485ReadFunction[0], new Rs485WriteFunction[0]));
        }

        public object GetInterfaceDefaultSettings()
        {
            return ProgramRelayFBD.DomainLayer.Rs485InterfaceConfig.LoadConfig();
        }

        public void SetInterfaceDefaultSettings(object data)
        {
            ProgramRelayFBD.DomainLayer.Rs485InterfaceConfig.SaveConfig(data);
        }

        /// <summary>
        /// Turns the device's RS-485 variables into network variable data and looks for a free
        /// register and bit among them and the given storages.
        /// </summary>
        public bool GetFreeModbusAddress(IRs485DeviceInfo deviceModel, VariableType variableType,
            IEnumerable<StorageDescription> storages, out uint register, out uint bit)
        {
            var variables = deviceModel.GetDeviceVariables().OfType<IRs485VariableInfo>()
                .Select(NetworkVariableData.FromRs485Variable);
            // A device in SybMaster mode is searched as a remote device; any other mode is
            // searched as the device itself.
            if (((IModbusDevice)deviceModel).Mode == Rs485Mode.SybMaster)
            {
                return _getFreeModbusAddressService.GetForRemoteDevice(variableType, variables, storages, out register, out bit);
            }
            else
            {
                return _getFreeModbusAddressService.GetForSelfDevice(variableType, variables, storages, out register, out bit);
            }
        }

        public string GetInitialNetDeviceLocalDirectory()
        {
            return Brand.Current.LocalNetDevicesPath;
        }

        public Task<IEnumerable<string>> RunDeviceTemplateConverter(IEnumerable<string> fileNames)
        {
             return _reformatDeviceTemplatesService.ConvertFiles(fileNames);
        }
    }
}
