/*
 * Adapts the project settings facade to the host interface of the container-parameters module. The
 * constructor reads the device description from the facade once, and later calls answer from that
 * stored value. Template lookups go through the device family cast to ContainersVer2System, with
 * the logic bin folder as the base. SetDifferenceModels swaps every stored container model in the
 * device adjustments for the supplied list, and marks the project modified only when the container
 * models differ after sorting by name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using Jalmenex.DeviceContainersVer2;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Series200;
using ProgramRelayFBD.DomainLayer.Interfaces;

namespace ProgramRelayFBD.AnticorruptionLayer.Adapters
{
    /// <summary>
    /// Хост модуля добавления модели контроллера
    /// </summary>
    [Export(typeof(IModuleHost))]
    public sealed class ContainerParametersHost : IParametersContainerModuleHost
    {
        #region Fields

        /// <summary>
        /// Supplies and receives device adjustments, and is also used to mark the project as
        /// modified.
        /// </summary>
        private readonly IProjectSettingsFacade _projectSettingsFacade;
        /// <summary>
        /// Captured in the constructor; GetDeviceDescription returns this same value and does not
        /// ask the facade again.
        /// </summary>
        private readonly DeviceDescription _deviceDescription;

        #endregion

        #region Constructors

        public ContainerParametersHost(
            IProjectSettingsFacade projectSettingsFacade)
        {
            _projectSettingsFacade = projectSettingsFacade;

            _deviceDescription = projectSettingsFacade.GetDeviceDescription();
        }

        #endregion

        #region Interface Implementations

        #region IParametersContainerHost

        /// <summary>
        /// Получить базовый каталог, в котором находятся папки со шаблонами контейнеров
        /// </summary>
        /// <returns></returns>
        public string GetContainersBaseDirectory()
        {
            // The same folder is passed to the device family in
            // GetSupportedContainerTemplateFileNames, so both methods work from one base
            // directory.
            return JalmenexLogicFolderPath.JalmenexLogicBinPath;
        }

        public IEnumerable<string> GetSupportedContainerTemplateFileNames()
        {
            // Direct cast: an InvalidCastException is thrown if the project's device family is not
            // a ContainersVer2System.
            var deviceDesc = (ContainersVer2System) _deviceDescription.DeviceFamily;
            return deviceDesc.GetSupportedContainerTemplateFileNames(
                JalmenexLogicFolderPath.JalmenexLogicBinPath);
        }

        /// <summary>
        /// Сохраняем модели контроллеров
        /// </summary>
        /// <param name="storedModels">Полный список сохраненных моделей контроллеров</param>
        public void SetDifferenceModels(IEnumerable<IModelInfo> storedModels)
        {
            // ToList fixes the set of current container models before removal starts, and the same
            // list later serves as the "before" state for the modification check.
            var list = _projectSettingsFacade.GetDeviceAdjustments()
                                             .OfType<IContainerStoreModel>()
                                             .ToList();

            // Only adjustments that implement IContainerStoreModel are removed; adjustments of
            // other kinds stay in place.
            foreach (var item in list.Cast<IModelInfo>())
            {
                _projectSettingsFacade.RemoveDeviceAdjustment(item);
            }

            // Every supplied model is added, including ones that are not IContainerStoreModel, but
            // only container models take part in the comparison below.
            var items = storedModels.ToList();
            foreach (var item in items)
            {
                _projectSettingsFacade.AddDeviceAdjustment(item);
            }

            // Example: old {A, B} and new {B, A} sort into the same order, so the project is not
            // marked if the elements compare equal; old {A} and new {A, C} always mark it.
            if (IsModifiedStoredModels(list, items.OfType<IContainerStoreModel>()))
            {
                _projectSettingsFacade.SetModifiedProject();
            }
        }

        #endregion

        #region IDeviceTreeControlHost

        public NCommand[] GetContextCommands(TreeNodeEx ownerNode)
        {
            throw new NotImplementedException();
        }

        public uint GetFreeSlotNumber()
        {
            throw new NotImplementedException();
        }

        public NTreeNode GetSelectedTreeNode()
        {
            throw new NotImplementedException();
        }

        #endregion

        #region IShowingMessage

        public DialogResult ShowMessage(string text,
                                        MessageBoxButtons buttons,
                                        Image image)
        {
            throw new NotImplementedException();
        }

        public DialogResult ShowMessage(IWin32Window owner,
                                        string text,
                                        MessageBoxButtons buttons,
                                        Image image)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region IDeviceDescriptor

        public DeviceDescription GetDeviceDescription()
        {
            return _deviceDescription;
        }

        #endregion

        #endregion

        #region Methods

        /// <summary>
        /// The comparison ignores order: both sides are sorted by ContainerName and compared
        /// element by element with default equality. A different count or any unequal pair returns
        /// true.
        /// </summary>
        private static bool IsModifiedStoredModels(
            IEnumerable<IContainerStoreModel> existingModels,
            IEnumerable<IContainerStoreModel> newModels)
        {
            var existing = existingModels.OrderBy(item => item.ContainerName);
            var news = newModels.OrderBy(item => item.ContainerName);
            return !existing.SequenceEqual(news);
        }

        #endregion
    }
}
