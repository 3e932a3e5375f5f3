/*
 * Lets interface modules work with the device settings host. It builds context menus that replace
 * or remove an interface tree node, keeps RS-485 slot numbers unique when one is changed, finds a
 * free slot, and runs the modal variable selection dialog. Tree edits go through the
 * DeviceSettingsPresenter. Variables tied to an interface are removed through the variable
 * collection controller before its node is removed or replaced. That controller and the function
 * manager are created on first request and then reused for the adapter's lifetime. Slot numbers
 * come from the model infos in the host's DeviceInterfacesOptions and are bounded by the device
 * description's SlotCount.
 */
using Nevron.UI.WinForm;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Jalmenex.ExternalInterfaces.Properties;
using ProgramRelayFBD;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD
{
  internal sealed class ModuleInterfaceHostAdapter : BaseHostAdapter, IModuleInterfaceHost
  {
    readonly Presenters.DeviceSettingsPresenter _deviceSettingsPresenter;
    readonly IDeviceParameterFactory _deviceParameterFactory;
    public IDeviceParameterFactory DeviceParameterFactory
    {
      get { return _deviceParameterFactory; }
    }

    public ModuleInterfaceHostAdapter(FormPresenter host, Presenters.DeviceSettingsPresenter deviceSettingsPresenter)
      : base(host)
    {
      _deviceSettingsPresenter = deviceSettingsPresenter;
      _deviceParameterFactory = new Factories.DeviceParameterFactory();
    }

    /// <summary>
    /// Keeps slots unique when the sender moves from oldNumber to newNumber: the other interface
    /// already holding newNumber is given oldNumber instead. For example, if the sender moves from
    /// 2 to 3, the node that had 3 gets 2. Only the first match is changed, and a sender without a
    /// tree node throws ArgumentException.
    /// </summary>
    public void OnSlotNumberSwaped(INodeContainer sender, int oldNumber, int newNumber)
    {
      var root = sender.GetTreeNode();
      if (root == null)
        throw new ArgumentException();

      // Searches every node under the sender's root parent except the sender's own node, which
      // already carries newNumber and must not match itself.
      var resultItem = new[] { (NTreeNode)root.RootParent }.GetAllTreeNodes().Where(item => !ReferenceEquals(item, root));
      foreach (var item in resultItem)
      {
        var currentItem = item as TreeNodeEx;
        if (currentItem == null)
          continue;
        var interfaceInfo = currentItem.ParamsContainer.GetModelInfo() as IRs485InterfaceInfo;
        if (interfaceInfo == null)
          continue;
        if (newNumber != interfaceInfo.SlotNumber)
          continue;
        interfaceInfo.SlotNumber = oldNumber;
        // Refreshes the node text so the tree shows the reassigned slot.
        currentItem.ParamsContainer.UpdateTreeNodeText();
        break;
      }
    }

    /// <summary>
    /// Builds a Replace submenu with one entry per module that can be both added and removed. When
    /// no module qualifies, it returns an empty array, so the Remove command is not offered either.
    /// Otherwise it returns Replace followed by Remove.
    /// </summary>
    public NCommand[] GetContextCommands(TreeNodeEx ownerNode)
    {
      var list = new List<NCommand>();

      var replaceCommand = new NCommand(new NCommandProperties { Text = Resources.ReplaceInterface });
      replaceCommand.Properties.ImageInfo.Image = Resources.replace;

      var interfaceProxy = _deviceSettingsPresenter.InterfaceModulesProxy;
      var interfaceList = interfaceProxy.GetModuleInterfaces(this)
                                        .Where(m => m.CanRemove && m.CanAdd);

      foreach (var item in interfaceList)
      {
        var cmd = new NCommand(new NCommandProperties
                               {
                                 Text = item.GetTypeName()
                               });
        cmd.Properties.ImageInfo.Image = item.GetIcon();
        // Each click handler captures its own module, so the click replaces the node with the
        // entry that was chosen.
        var newInterface = item;
        cmd.Click += (sender, args) =>
                     {
                       // Argument errors (including the ArgumentNullException from
                       // ReplaceInterface) and invalid-operation errors become a warning message.
                       // Any other exception propagates out of the click.
                       try
                       {
                         ReplaceInterface(newInterface, ownerNode);
                       }
                       catch (ArgumentException e)
                       {
                         ShowMessage(e.GetBaseException().Message, MessageBoxButtons.OK, NSystemImages.Exclamation);
                       }
                       catch (InvalidOperationException e)
                       {
                         ShowMessage(e.GetBaseException().Message, MessageBoxButtons.OK, NSystemImages.Exclamation);
                       }
                     };
        replaceCommand.Commands.Add(cmd);
      }
      if (replaceCommand.Commands.Count == 0)
        return list.ToArray();
      list.Add(replaceCommand);
      var deleteCommand = new NCommand(new NCommandProperties { Text = ProgramRelayFBD.Properties.Resources.RemoveInterface });
      deleteCommand.Properties.ImageInfo.Image = Resources.remove_device;
      deleteCommand.Click += (sender, args) =>
                             {
                               try
                               {
                                 RemoveInterface(ownerNode);
                               }
                               catch (InvalidOperationException e)
                               {
                                 ShowMessage(e.Message, MessageBoxButtons.OK, NSystemImages.Exclamation);
                               }
                             };
      list.Add(deleteCommand);
      return list.ToArray();
    }

    IVariableCollectionController _variableCollectionController;
    /// <summary>
    /// Created on the first call from the project document and interface options current at that
    /// moment, then returned unchanged on later calls.
    /// </summary>
    public IVariableCollectionController GetVariableCollectionController()
    {
      return _variableCollectionController ??
             (_variableCollectionController = new Helper.NetworkVariableController(_host.View.GetProjectDocument(),
                                                                                          _host.DeviceInterfacesOptions));
    }

    

    /// <summary>
    /// A node whose parent is not an NTreeNode is left untouched. Otherwise the interface's
    /// variables are dropped first, then its child nodes are disposed, and finally the node is
    /// detached and disposed.
    /// </summary>
    void RemoveInterface(TreeNodeEx ownerNode)
    {
      var parentTreeNode = ownerNode.Parent as NTreeNode;
      if (parentTreeNode == null)
        return;
      //****************удаляем переменные связанные с интерфейсом и обновляем дерево*********
      var controller = GetVariableCollectionController();
      controller.RemoveInterfaceInfo(ownerNode.ParamsContainer.GetModelInfo());
      ownerNode.GetAllChildTreeNodes().DisposeTreeNodes();
      parentTreeNode.Nodes.Remove(ownerNode);
      ownerNode.Dispose();
    }

    /// <summary>
    /// All checks that can throw run before anything is changed: the interfaces node must exist,
    /// and the old model must be non-null and RS-485. After that, the old variables and node are
    /// removed. The new module's model is created with the old slot number and inserted at the old
    /// position, so both position and slot are kept.
    /// </summary>
    void ReplaceInterface(IInterfaceModule newInterface, TreeNodeEx oldTreeNode)
    {
      var interfacesNode = _deviceSettingsPresenter.GetTreeNodeFromContainer<ProgramRelayFBD.Helper.DeviceInterfacesContainer>();
      if (interfacesNode == null)
        throw new ArgumentNullException(nameof(interfacesNode), ProgramRelayFBD.Properties.Resources.String575 + newInterface);

      var childNodes = interfacesNode.Nodes;
      // The index is taken before the old node is removed so the new node can be inserted at the
      // same place.
      var index = childNodes.IndexOf(oldTreeNode);
      var oldModelInfo = oldTreeNode.ParamsContainer.GetModelInfo();
      if (oldModelInfo == null)
        throw new ArgumentException(ProgramRelayFBD.Properties.Resources.String581);

      var oldModelRs485InterfaceInfo = oldModelInfo as IRs485InterfaceInfo;
      if (oldModelRs485InterfaceInfo == null)
        throw new InvalidOperationException(ProgramRelayFBD.Properties.Resources.String576);

      var controller = GetVariableCollectionController();
      controller.RemoveInterfaceInfo(oldModelInfo);
      childNodes.Remove(oldTreeNode);
      oldTreeNode.Dispose();

      var nodeContainer = newInterface.CreateNodeContainer(newInterface.CreateModel(oldModelRs485InterfaceInfo.SlotNumber));
      childNodes.Insert(index, nodeContainer.GetTreeNode());
    }

    /// <summary>
    /// Gathers the slot numbers of RS-485 model infos, ignoring other interfaces, and asks
    /// GetFreeIndex for an unused one within SlotCount. When none is reported, it throws
    /// InvalidOperationException with the slot count in the message.
    /// </summary>
    public uint GetFreeSlotNumber()
    {
      var deviceDescriptors = _host.DeviceInterfacesOptions.GetAllModelInfos()
                                   .Select(item => new
                                                   {
                                                     modelInfo = item,
                                                     slotInfo = item as IRs485InterfaceInfo
                                                   })
                                   .Where(a => a.slotInfo != null)
                                   .Select(a => (uint)a.slotInfo.SlotNumber);
      uint index;

      var count = (uint)GetDeviceDescription().SlotCount;
      if (deviceDescriptors.GetFreeIndex(out index, count))
        return index;
      throw new InvalidOperationException(string.Format(ProgramRelayFBD.Properties.Resources.SlotCountOverflow, count));
    }

    public NTreeNode GetSelectedTreeNode()
    {
      return _deviceSettingsPresenter.GetSelectedTreeNode();
    }

    private NetworkVariableFunctionManager _variableFunctionManager;
    /// <summary>
    /// The manager is cached on the first call. It uses the MasterModbus read and write functions
    /// when present, otherwise empty function lists. Later calls return that first instance
    /// whatever MasterModbus holds then.
    /// </summary>
    public NetworkVariableFunctionManager GetVariableFunctionManager()
    {
      var masterModbus = GetDeviceDescription().MasterModbus;

      if (masterModbus != null)
        return _variableFunctionManager ??
          (_variableFunctionManager = new NetworkVariableFunctionManager(masterModbus.ReadFunctions, masterModbus.WriteFunctions));
      return _variableFunctionManager ??
        (_variableFunctionManager = new NetworkVariableFunctionManager(Enumerable.Empty<Rs485ReadFunction>(), Enumerable.Empty<Rs485WriteFunction>()));
    }

    /// <summary>
    /// Builds the dialog pages with the local variables page first, then one page per RS-485
    /// descriptor group in slot order. On OK with a selection, it writes the chosen InfoVariable
    /// into the ref argument and returns true. On cancel or no selection, it sets the argument to
    /// null and returns false.
    /// </summary>
    public bool SelectVariableDescriptor(VariableType variableType, ref IVariableDescriptor variableDescriptor)
    {
      var drawing = _host.View.GetProjectDocument();
      var variablesController = new Helper.DocumentVariablesController(drawing.ManagerInfoVariables, _host.DeviceInterfacesOptions);
      var description = GetDeviceDescription();
      var forms = new List<ITableVariablesPage>(new ITableVariablesPage[]
                                                       {
                                                         new Views.VariablesPage(new Presenters.VariablesPresenter(drawing), new DataGridBehavior(variableType))
                                                       });
      forms.AddRange(_host.SortToSlotNumber(_host.GetRs485DeviceDescriptors())
                                               .Select(item =>
                                               {
                                                 // The group's mode is read from its first
                                                 // descriptor, so each group must contain at least
                                                 // one descriptor.
                                                 var isNetwork = item.Value[0].Mode == Rs485Mode.Network;
                                                 if (isNetwork)
                                                 {
                                                   if (variableType == VariableType.Bool)
                                                     return (ITableVariablesPage)null;
                                                   return new Views.NetworkVariablesPage(
                                                     new Presenters.NetworkVariablesPresenter(false, item.Value[0], drawing, variablesController),
                                                     new NetworkDataGridBehavior(description.Architecture.GetNetworkDescriptions(), variableType));
                                                 }

                                                 return new Views.RemoteDeviceVariablesPage(new Presenters.RemoteDeviceVariablesPresenter(item.Key, item.Value, drawing, variablesController), new RemoteDataGridBehavior(variableType));
                                               })
                                               .Where(item => item != null));
      var notSettingsForm = new Views.NotSettingsView(ProgramRelayFBD.Properties.Resources.String419) { Dock = DockStyle.Fill };


      
      // The current descriptor is passed as BaseVariableInfo; a non-null descriptor of another
      // type makes this cast throw before the dialog opens.
      var presenter = new ManagerVariablesPresenter(forms, (BaseVariableInfo)variableDescriptor, notSettingsForm);
      
      var model = new ManagerVariablesForm(presenter);
      try
      {
        if (model.ShowDialog() != DialogResult.OK)
        {
          variableDescriptor = null;
          return false;
        }
        var varDecorator = presenter.GetSelectedVariableDescriptor();
        if (varDecorator == null)
        {
          variableDescriptor = null;
          return false;
        }
        variableDescriptor = varDecorator.InfoVariable;
        return true;
      }
      finally
      {
        // Pages, dialog and placeholder view are disposed whether the dialog was accepted,
        // cancelled or threw.
        foreach (var f in forms)
        {
          f.Dispose();
        }
        model.Dispose();
        notSettingsForm.Dispose();
      }
    }

    /// <summary>
    /// Default interface settings are loaded from and saved to Rs485InterfaceConfig without being
    /// changed here.
    /// </summary>
    public object GetInterfaceDefaultSettings()
    {
      return Rs485InterfaceConfig.LoadConfig();
    }

    public void SetInterfaceDefaultSettings(object data)
    {
      Rs485InterfaceConfig.SaveConfig(data);
    }

    /// <summary>
    /// Returns the program-wide command manager, not one owned by this adapter.
    /// </summary>
    public Managers.CommandManager GetCommandManager()
    {
      return Program.CommandsManager;
    }
  }
}
