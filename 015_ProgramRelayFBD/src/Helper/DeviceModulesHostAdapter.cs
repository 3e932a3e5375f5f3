/*
 * Adapts the main presenter and the device settings presenter to the host interface that extension
 * modules call. The device description and all message calls are passed on to the main presenter.
 * Free-slot lookup and module removal read and change the settings tree through the settings
 * presenter. Module nodes are ordered with the comparer given to the constructor. The context
 * command built here removes the module's elements from the schema first and only then drops its
 * node from the tree.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;
using Jalmenex.MessageBox;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.DeviceSettings;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.Helper
{
    /// <summary>
    /// Хост модулей расширения в окне настроек прибора: свободный слот, команда удаления модуля и
    /// порядок узлов модулей по слотам.
    /// </summary>
    internal sealed class DeviceModulesHostAdapter : IDeviceModuleHost
    {
        private readonly FormPresenter _mainPresenter;
        private readonly DeviceSettingsPresenter _deviceSettingsPresenter;
        private readonly NLightUIItemComparer _comparer;

        public DeviceModulesHostAdapter(FormPresenter mainPresenter, DeviceSettingsPresenter deviceSettingsPresenter,
            NLightUIItemComparer comparer, IEnumerable<DeviceDescription> moduleDescriptions)
        {
            _mainPresenter = mainPresenter;
            _deviceSettingsPresenter = deviceSettingsPresenter;
            _comparer = comparer;
        }

        public DeviceDescription GetDeviceDescription() => _mainPresenter.GetDeviceDescription();

        /// <summary>
        /// Первый слот, которого нет у модулей в дереве настроек.
        /// </summary>
        public uint GetFreeSlotNumber()
        {
            // The search is bounded by the extension slot count of the current device, so changing
            // the device description changes which slots count as free.
            var slotCount = (uint)GetDeviceDescription().ExtensionSlotCount;
            // Taken slots come from every model in the settings tree that is a device module.
            // Other models carry no slot and are skipped.
            var used = _deviceSettingsPresenter.GetAllModelInfos().OfType<IDeviceModuleModelInfo>().Select(item => item.SlotNumber);
            if (used.GetFreeIndex(out var slot, slotCount))
                return slot;
            // When every slot is taken, an exception whose message carries the slot count is
            // thrown and no slot number is returned.
            throw new InvalidOperationException(string.Format(Resources.SlotCountOverflow, slotCount));
        }

        /// <summary>
        /// Команда удаления модуля: его входы и выходы уходят из схемы, узел - из дерева.
        /// </summary>
        public NCommand[] GetContextCommands(TreeNodeEx ownerNode)
        {
            var remove = new NCommand(new NCommandProperties { Text = Resources.RemoveModule });
            remove.Properties.ImageInfo.Image = Resources.Delete_16;
            // The handler captures ownerNode, so each node's command acts only on that node.
            remove.Click += (_, _) =>
            {
                // A node whose model is not a device module, or which has no tree-node parent, is
                // left unchanged.
                if (ownerNode.ParamsContainer.GetModelInfo() is not IDeviceModuleModelInfo model || ownerNode.Parent is not NTreeNode parent)
                    return;
                // If the module's inputs and outputs cannot be taken out of the schema, a warning
                // is shown and the node stays in the tree.
                if (!_deviceSettingsPresenter.RemoveDeviceModuleElements(model))
                {
                    ShowMessage(Resources.String198, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation);
                    return;
                }

                // The node is detached from its parent before it is disposed, so the tree never
                // holds a disposed node.
                parent.Nodes.Remove(ownerNode);
                ownerNode.Dispose();
            };
            return new[] { remove };
        }

        /// <summary>
        /// Sibling module nodes are reordered in place with the comparer given at construction.
        /// </summary>
        public void Sort(NTreeNodeCollection nodes)
        {
            nodes.Sort(_comparer, false);
        }

        public DialogResult ShowMessage(string text, MessageBoxButtons buttons, Image image, IWin32Window owner = null,
            IHyperLinkProcessor hyperLinkProcessor = null, string footer = null) =>
            _mainPresenter.ShowMessage(text, buttons, image, owner, hyperLinkProcessor, footer);

        public void ShowNotification(string title, string message, Image image) =>
            _mainPresenter.ShowNotification(title, message, image);

        public void ShowErrorMessageWithDetails(Exception exception, IWin32Window owner = null) =>
            _mainPresenter.ShowErrorMessageWithDetails(exception, owner);
    }
}
