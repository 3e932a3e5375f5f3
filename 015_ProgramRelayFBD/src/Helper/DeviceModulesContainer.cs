/*
 * Represents the extension modules node in a document tree, with a context menu that has one
 * command for each device module supported by the host's device family. The constructor builds the
 * node and its commands, so the proxy and host fields must be set first. A command click creates a
 * model in the host's free slot, adds its node under this container and resets the first dynamic
 * inputs and outputs containers. The container has no model of its own and only tracks whether it
 * was modified.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.Helper
{
    /// <summary>
    /// Контейнер модулей устройства
    /// </summary>
    internal sealed class DeviceModulesContainer : INodeContainer
    {
        #region Fields

        private readonly TreeNodeEx _treeNode;

        private readonly IDeviceModuleHost _moduleDeviceHost;

        private readonly DeviceModulesProxy _deviceModulesProxy;

        private readonly AddOnsInstallerFacade _addOnsInstallerFacade;

        private readonly List<INodeContainer> _nodeContainers;

        private bool _disposed;

        private bool _isModified;

        /// <inheritdoc />
        public bool IsModified
        {
            get => _isModified;
            set => _isModified = value;
        }

        /// <summary>
        /// Получение самого верхнего контрола.
        /// </summary>
        public Control TopControl => null;

        /// <summary>
        /// Получение контрола с содержимым.
        /// </summary>
        public Control Content => null;

        #endregion Fields

        #region Constructor

        /// <summary>
        /// Конструктор
        /// </summary>
        public DeviceModulesContainer(DeviceModulesProxy deviceModulesProxy,
            AddOnsInstallerFacade factoryFacade,
            IEnumerable<INodeContainer> nodeContainers,
            IDeviceModuleHost moduleDeviceHost)
        {
            _deviceModulesProxy = deviceModulesProxy;
            _addOnsInstallerFacade = factoryFacade;
            // Copied to a list once, so each later module add searches the same sibling containers
            // that were passed in at construction.
            _nodeContainers = nodeContainers.ToList();
            _moduleDeviceHost = moduleDeviceHost;
            // Assigned last because the command list reads the proxy and host fields, and the
            // click handlers refer back to this node.
            _treeNode = new TreeNodeEx(this, GetContextMenuCommands())
            {
                Text = Resources.ExtensionModules
            };
        }

        #endregion Constructor

        #region NTreeNode

        /// <summary>
        /// Получение списка контекстных команд-потомков
        /// контейнера с модулями.
        /// </summary>
        private IEnumerable<NCommand> GetContextMenuCommands()
        {
            // Hardware identifiers of the modules that the host's device family allows; if this is
            // empty, no menu is offered.
            var ids = _moduleDeviceHost.GetDeviceDescription().DeviceFamily.DeviceModules
                .Select(item => item.HardwareDev).ToList();

            var commands = new List<NCommand>();

            // A module is kept only if it implements IEquatable<string> and equals one of the
            // identifiers; for any other module the null-conditional gives null, which is not
            // true, so it is skipped.
            foreach (var deviceModule in _deviceModulesProxy.GetDeviceModules(_moduleDeviceHost)
                .Where(module => ids.Any(item => (module as IEquatable<string>)?.Equals(item) == true)))
            {
                var command = new NCommand(new NCommandProperties
                {
                    Text = deviceModule.GetTypeName(),
                });
                command.Properties.ImageInfo.Image = deviceModule.GetIcon();
                // Each iteration has its own deviceModule, so every command adds the module it was
                // built for.
                command.Click += (sender, args) =>
                {
                    // The wait cursor is released when the block exits, including when an
                    // exception leaves it.
                    using (_addOnsInstallerFacade.CreateWaitCursor())
                    {
                        try
                        {
                            AddModule(_treeNode.Nodes, deviceModule);
                        }
                        catch (InvalidOperationException exception)
                        {
                            // Only InvalidOperationException is shown to the user; any other
                            // exception propagates out of the click handler.
                            _moduleDeviceHost.ShowMessage(exception.Message, MessageBoxButtons.OK,
                                JalmenexSystemImages.Exclamation);
                        }
                    }
                    // These steps run after the wait cursor ends, whether or not the module was
                    // added.
                    _treeNode.Expand();
                    _isModified = true;
                };

                commands.Add(command);
            }

            // With no matching modules the iterator yields nothing, so no submenu is created.
            if (commands.Count > 0)
            {
                var source = new NCommand(new NCommandProperties
                {
                    Text = Resources.AddExtensionModule
                });
                source.Commands.AddRange(commands.ToArray());
                yield return source;
            }
        }

        /// <summary>
        /// Добавление модуля в документ из контекстного меню.
        /// </summary>
        private void AddModule(NTreeNodeCollection nodes, IModule deviceModule)
        {
            var freeSlotNumber = _moduleDeviceHost.GetFreeSlotNumber();
            // The module must also implement IModelFactory, and the new model is built for the
            // slot number the host reports as free.
            var nodeContainer = deviceModule.CreateNodeContainer(((IModelFactory)deviceModule).CreateModel((int)freeSlotNumber));
            nodes.Add(nodeContainer.GetTreeNode());

            // Only the first container of each dynamic type is reset; if there is none, the call
            // is skipped.
            _nodeContainers.OfType<DynamicInputsContainer>().FirstOrDefault()?.ResetChildTreeNodes();
            _nodeContainers.OfType<DynamicOutputsContainer>().FirstOrDefault()?.ResetChildTreeNodes();
        }

        /// <inheritdoc />
        public NTreeNode GetTreeNode()
        {
            return _treeNode;
        }

        #endregion NTreeNode

        #region IModelContainer

        /// <inheritdoc />
        public IModelInfo GetModelInfo()
        {
            return null;
        }

        /// <inheritdoc />
        public void ValidateData()
        {
        }

        /// <inheritdoc />
        public void Dispose()
        {
            // Repeated calls do nothing after the first one.
            if (_disposed)
            {
                return;
            }

            // The handler is detached before the node is disposed, so later collection changes no
            // longer reach this container.
            _treeNode.Nodes.Changed -= OnNodeCollectionChanged;
            _treeNode.Dispose();
            _disposed = true;
        }

        #endregion IModelContainer

        #region IParametersContainer

        /// <inheritdoc />
        public void UpdateTreeNodeText()
        {
        }

        /// <inheritdoc />
        public void UpdateModelFromParameters(out string error)
        {
            // Always reports no error, because this container has no parameters of its own.
            error = string.Empty;
        }

        /// <inheritdoc />
        public void AttachToEvents()
        {
            // Until this is called, only a menu click marks the container as modified.
            _treeNode.Nodes.Changed += OnNodeCollectionChanged;
        }

        #endregion IParametersContainer

        #region Private

        /// <summary>
        /// Обработка изменения состояния содержимого контейнера.
        /// </summary>
        private void OnNodeCollectionChanged(object sender, EventArgs e)
        {
            // Nothing in this class clears the flag; it can only be reset through the IsModified
            // setter.
            _isModified = true;
        }

        #endregion Private
    }
}
