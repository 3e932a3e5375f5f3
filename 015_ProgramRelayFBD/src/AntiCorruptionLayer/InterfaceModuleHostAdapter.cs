using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.Managers;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.InfrastructureLayer.AntiCorruption;
using ProgramRelayFBD.Presenters;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.AntiCorruptionLayer
{
    /// <summary>
    /// Реализация интерфейса взаимодействия дочернего приложения с внешним миром
    /// </summary>
    internal sealed class InterfaceModuleHostAdapter : BaseHostAdapter, IModuleInterfaceHost
    {
        /// <summary>
        /// Создает экземпляр класса ModuleHostAdapter
        /// </summary>
        /// <param name="host">Хост приложения</param>
        /// <param name="deviceSettingsPresenter">Редактор устройства</param>
        public InterfaceModuleHostAdapter(FormPresenter host, DeviceSettingsPresenter deviceSettingsPresenter)
            : base(host)
        {
            _deviceSettingsPresenter = deviceSettingsPresenter;
        }

        #region IModuleInterfaceHost

        /// <summary>
        /// Вызывается при успешном присвоении модулю нового номера слота новый номер
        /// </summary>
        /// <param name="sender">Объект вызвавший событие</param>
        /// <param name="oldNumber">предыдущий номер слота</param>
        /// <param name="newNumber">новый номер слота</param>
        public void OnSlotNumberSwaped(INodeContainer sender, int oldNumber, int newNumber)
        {
            // The node whose slot changed is excluded from the search below, so only another
            // module already holding newNumber is matched.
            NTreeNode root = sender.GetTreeNode();
            if (root == null)
                throw new ArgumentException();
            // The search starts from the root of the whole tree, so modules under any branch are
            // checked, not just siblings.
            IEnumerable<NTreeNode> allTreeNodes = new[] { root.RootParent }.GetAllTreeNodes().Where(item => item != root);

            foreach (NTreeNode node in allTreeNodes)
            {
                TreeNodeEx nodeEx = node as TreeNodeEx;
                if (nodeEx == null)
                    continue;
                IRs485InterfaceInfo moduleInfo = nodeEx.ParamsContainer.GetModelInfo() as IRs485InterfaceInfo;
                if (moduleInfo == null)
                    continue;
                // Only the first module found with the same slot gets the old number; this keeps
                // slot numbers unique as long as they were unique before the change.
                if (newNumber != moduleInfo.SlotNumber)
                    continue;
                // Swapping rather than rejecting means the caller's new number always stands and
                // the displaced module takes over the freed slot.
                moduleInfo.SlotNumber = oldNumber;
                // Refreshes the tree text, because it shows the slot number.
                nodeEx.ParamsContainer.UpdateTreeNodeText();
                return;
            }
        }

        /// <summary>
        ///  Возвращает список контекстных команд для указанного узла
        /// </summary>
        /// <param name="ownerNode">узел дерева, для которого запрашиваем команды Nevron</param>
        /// <returns>
        /// Список контекстных команд (из-за того, что nevron не заставляет разработчика указывать коллекции команд 
        /// без надобности суем в список)
        /// </returns>
        public NCommand[] GetContextCommands(TreeNodeEx ownerNode)
        {
            List<NCommand> commandsList = new List<NCommand>();

            NCommand nevronCommand = new NCommand(new NCommandProperties { Text = Jalmenex.ExternalInterfaces.Properties.Resources.ReplaceInterface });
            nevronCommand.Properties.ImageInfo.Image = (Image)Jalmenex.ExternalInterfaces.Properties.Resources.replace;

            // Only modules that can be both removed and added are offered as replacements, since a
            // replacement does both.
            IEnumerable<IInterfaceModule> replaceInterfaces = from m in _deviceSettingsPresenter.GetModuleInterfaces()
                                                              where m.CanRemove && m.CanAdd
                                                              select m;
            foreach (var replaceInterface in replaceInterfaces)
            {
                NCommand replaceCommand = new NCommand(new NCommandProperties { Text = replaceInterface.GetTypeName() });
                replaceCommand.Properties.ImageInfo.Image = replaceInterface.GetIcon();
                // Copied into a local so each click handler keeps its own module.
                IInterfaceModule newInterface = replaceInterface;
                replaceCommand.Click += delegate
                {
                    try
                    {
                        ReplaceInterface(newInterface, ownerNode);
                    }
                    catch (ArgumentException argumentException)
                    {
                        // Argument and invalid-operation errors from the replacement are shown to
                        // the user rather than propagated out of the click handler.
                        ShowMessage(argumentException.GetBaseException().Message, System.Windows.Forms.MessageBoxButtons.OK, JalmenexSystemImages.Exclamation);
                    }
                    catch (InvalidOperationException exception)
                    {
                        ShowMessage(exception.GetBaseException().Message, System.Windows.Forms.MessageBoxButtons.OK, JalmenexSystemImages.Exclamation);
                    }
                };
                nevronCommand.Commands.Add(replaceCommand);
            }

            // The remove command is added only when at least one replacement exists, so a device
            // whose modules cannot be swapped gets no context commands at all.
            if (nevronCommand.Commands.Count != 0)
            {
                commandsList.Add(nevronCommand);
                // The variable is reused for the remove command after the replace menu has been
                // stored in the list.
                nevronCommand = new NCommand(new NCommandProperties { Text = Resources.RemoveInterface });
                nevronCommand.Properties.ImageInfo.Image = (Image)Jalmenex.ExternalInterfaces.Properties.Resources.remove_device;
                nevronCommand.Click += delegate
                {
                    try
                    {
                        RemoveInterface(ownerNode);
                    }
                    catch (InvalidOperationException exception)
                    {
                        ShowMessage(exception.Message, System.Windows.Forms.MessageBoxButtons.OK, JalmenexSystemImages.Exclamation);
                    }
                };
                commandsList.Add(nevronCommand);
            }
            return commandsList.ToArray();
        }

        /// <summary>
        /// Удаляет интерфейс (ноду) из списка интерфейсов
        /// </summary>
        /// <param name="ownerNode">узел, для которого применяется команда</param>
        private void RemoveInterface(TreeNodeEx ownerNode)
        {
            /*если интерфейс не принадлежит родителю, выходим
             * это может случиться только в случае, если по какой-то причине
             * не отсоединилась команда или обработчик при замене или удалении интерфейса */
            NTreeNode interfacesNode = ownerNode.Parent as NTreeNode;
            // A node with no tree parent has already been detached, so there is nothing to remove.
            if (interfacesNode == null)
                return;

            //удаляем ссылки на переменные с интерфейса, который удаляем
            GetVariableCollectionController().RemoveInterfaceInfo(ownerNode.ParamsContainer.GetModelInfo());
            // Variable references are dropped before the child nodes are disposed, while the model
            // info can still be read from the node.
            ownerNode.GetAllChildTreeNodes().DisposeTreeNodes();

            //удаляем интерфейс
            interfacesNode.Nodes.Remove(ownerNode);
            ownerNode.Dispose();
        }

        /// <summary>
        /// Заменяет указанный интерфейс на другой
        /// </summary>
        /// <param name="newInterface">интерфейс, на котоырй заменяем</param>
        /// <param name="oldTreeNode">интерфейс, который заменяем</param>
        private void ReplaceInterface(IInterfaceModule newInterface, TreeNodeEx oldTreeNode)
        {
            NTreeNode interfacesNode = _deviceSettingsPresenter.GetTreeNodeFromContainer<DeviceInterfacesContainer>();
            if (interfacesNode == null)
                throw new ArgumentNullException("interfacesNode", Resources.String575 + newInterface);
            NTreeNodeCollection NTreeNodeCollection = interfacesNode.Nodes;

            // The position is taken before removal so the new node lands in the same place; if the
            // node is not in the collection the index is -1 and the insert below fails.
            int index = NTreeNodeCollection.IndexOf(oldTreeNode);
            IModelInfo oldModelInfo = oldTreeNode.ParamsContainer.GetModelInfo();
            if (oldModelInfo == null)
            {
                throw new ArgumentException(Resources.String581);
            }

            // Only modules with a slot number can be replaced, because the new module inherits
            // that slot.
            IRs485InterfaceInfo oldModuleInfo = oldModelInfo as IRs485InterfaceInfo;
            if (oldModuleInfo == null)
            {
                throw new InvalidOperationException(Resources.String576);
            }
            // The old interface's variable references are removed before its node is disposed.
            GetVariableCollectionController().RemoveInterfaceInfo(oldModelInfo);
            NTreeNodeCollection.Remove(oldTreeNode);
            oldTreeNode.Dispose();

            //добавляем узел нового интерфейса
            INodeContainer newNode = newInterface.CreateNodeContainer(newInterface.CreateModel(oldModuleInfo.SlotNumber));
            NTreeNodeCollection.Insert(index, newNode.GetTreeNode());
        }

        /// <summary>
        /// Возвращает свободный номер слота
        /// </summary>
        /// <returns>свободный номер слота</returns>
        public UInt32 GetFreeSlotNumber()
        {
            //берем только номера свойственные устройству, фильтруя null
            IEnumerable<UInt32> slotNumbersInUse = _host.DeviceInterfacesOptions
                                                                           .GetAllModelInfos()
                                                                           .Select(item => new { modelInfo = item, slotInfo = item as IRs485InterfaceInfo })
                                                                           .Where(a => a.slotInfo != null)
                                                                           .Select(a => (UInt32)a.slotInfo.SlotNumber);

            UInt32 index;

            // The search for a free number is bounded by the device's slot count; for example with
            // 4 slots and 0, 1 and 3 in use, 2 is expected.
            UInt32 mmtProgramSlotCount = (UInt32)GetDeviceDescription().SlotCount;

            if (slotNumbersInUse.GetFreeIndex(out index, mmtProgramSlotCount))
                return index;

            // All slots are taken, so no new module can be added.
            throw new InvalidOperationException(string.Format(Resources.SlotCountOverflow, mmtProgramSlotCount));
        }

        /// <summary>
        /// Получает активный узел дерева (поиск узла осуществляется на команду из контекстного меню дерева устройства)
        /// </summary>
        /// <returns>выделенный узел</returns>
        public NTreeNode GetSelectedTreeNode()
        {
            return _deviceSettingsPresenter.GetSelectedTreeNode();
        }

        /// <summary>
        /// Получает менеджер для функций приема, передачи и опроса сети
        /// </summary>
        /// <returns>менеджер сетевых функций</returns>
        public NetworkVariableFunctionManager GetVariableFunctionManager()
        {
            // Without a Modbus master the manager is built with empty read and write function
            // lists.
            MasterModbus deviceModbus = GetDeviceDescription().MasterModbus;
            // The manager is created once and cached; after that the device's Modbus state is not
            // read again.
            return deviceModbus != null
                ? (_variableFunctionManager ?? (_variableFunctionManager = new NetworkVariableFunctionManager(deviceModbus.ReadFunctions, deviceModbus.WriteFunctions)))
                : (_variableFunctionManager ?? (_variableFunctionManager = new NetworkVariableFunctionManager(new Rs485ReadFunction[] { }, new Rs485WriteFunction[] { })));

        }

        /// <summary>
        /// Получает параметры интерфейса по умолчанию
        /// </summary>
        /// <returns>объект со значениями параметров интерфейса</returns>
        public object GetInterfaceDefaultSettings()
        {
            return DomainLayer.Rs485InterfaceConfig.LoadConfig();
        }

        /// <summary>
        /// Сохраняет параметры по умолчанию для интерфейса
        /// </summary>
        /// <param name="data"></param>
        public void SetInterfaceDefaultSettings(Object data)
        {
            DomainLayer.Rs485InterfaceConfig.SaveConfig(data);
        }

        public IVariableCollectionController GetVariableCollectionController()
        {
            // Created on first use and reused afterwards, so it is tied to the project document
            // that was open at that time.
            return _variableCollectionController ??
                   (_variableCollectionController = new NetworkVariableController(_host.View.GetProjectDocument(), _host.DeviceInterfacesOptions));
        }

        /// <summary>
        /// Возвращает менеджер комманд приложения
        /// </summary>
        /// <returns>менеджер комманд приложения</returns>
        public CommandManager GetCommandManager()
        {
            return Program.CommandsManager;
        }

        /// <summary>
        /// Возвращает путь к папке с локальными библиотеками устройств Исходный (при первом запуске не существует)
        /// </summary>
        public string GetInitialNetDeviceLocalDirectory()
        {
            return Brand.Current.LocalNetDevicesPath;
        }


        #endregion
        /// <summary>
        /// Lazily created by GetVariableCollectionController.
        /// </summary>
        IVariableCollectionController _variableCollectionController;
        /// <summary>
        /// Редактор устройства
        /// </summary>
        private readonly DeviceSettingsPresenter _deviceSettingsPresenter;
        private NetworkVariableFunctionManager _variableFunctionManager;
    }
}
