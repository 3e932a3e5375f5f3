/*
 * Connects parameter-container controls to the current project and device. The constructor reads
 * the device description once and caches it. The description's device family, cast to
 * ContainersVer2System, is used to resolve template and link file paths under the logic bin
 * folder. SetDifferenceModels replaces the container-store adjustments held by the project
 * settings, and flags the project as modified only when that set really changed. Password
 * operations check the password through the password service before touching the device. Message
 * and notification calls are passed straight to the injected message shower.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using Jalmenex.DeviceContainersVer2;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Series200;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.Interfaces;

namespace ProgramRelayFBD.AntiCorruptionLayer.Adapters
{
    /// <summary>
    /// Аадаптер для передачи в контролы
    /// </summary>
    [Export(typeof(IModuleHost))]
    public sealed class ContainerParametersHost : IParametersContainerModuleHost, IShowingMessage, IDeviceDescriptor
    {
        #region Fields

        private readonly IProjectSettingsFacade _projectSettingsFacade;
        private readonly Device _device;
        private readonly DeviceDescription _deviceDescription;
        private readonly CheckDevicePasswordService _checkDevicePasswordService;
        /// <summary>
        /// Receives every ShowMessage and ShowNotification call unchanged; this class adds no UI of
        /// its own.
        /// </summary>
        private readonly IShowingMessage _messageShower;

        #endregion

        #region Constructors
        public ContainerParametersHost(IProjectSettingsFacade projectSettingsFacade, Device device, CheckDevicePasswordService checkDevicePasswordService, IShowingMessage messageShower)
        {
            _projectSettingsFacade = projectSettingsFacade ?? throw new ArgumentNullException(nameof(projectSettingsFacade));
            _device = device ?? throw new ArgumentNullException(nameof(device));
            _checkDevicePasswordService = checkDevicePasswordService;
            _messageShower = messageShower ?? throw new ArgumentNullException(nameof(messageShower));

            // The description is fetched once here and kept for the life of this instance, so
            // later changes in the project settings are not seen. A null description aborts
            // construction with ArgumentNullException.
            _deviceDescription = projectSettingsFacade.GetDeviceDescription() ?? throw new ArgumentNullException(nameof(_deviceDescription));
        }
        #endregion


        #region Public Methods and Operators

        /// <summary>
        ///     Возвращает имена файлов, которые можно вставить в скеме
        /// </summary>
        /// <returns>
        ///     Имена файлов, которые можно вставить в скеме
        /// </returns>
        public IEnumerable<string> GetSupportedContainerTemplateFileNames()
        {
            // Throws InvalidCastException when the device family is not a ContainersVer2System, so
            // this call works only for container-based device families.
            var deviceContainersSystem = (ContainersVer2System)_deviceDescription.DeviceFamily;
            return deviceContainersSystem.GetSupportedContainerTemplateFileNames(JalmenexLogicFolderPath.JalmenexLogicBinPath);
        }

        public void SetDifferenceModels(IEnumerable<IModelInfo> storedModels)
        {
            // Materialised before the removal loop for two reasons: the snapshot of the old models
            // survives for the comparison below, and the project collection is not changed while
            // it is being enumerated.
            var existingModels = _projectSettingsFacade.GetDeviceAdjustments().OfType<IContainerStoreModel>().ToList();
            foreach (IModelInfo model in existingModels.Cast<IModelInfo>())
            {
                _projectSettingsFacade.RemoveDeviceAdjustment(model);
            }
            // Copied once so the incoming sequence is enumerated only one time. Every item is
            // added, including models that are not container-store models.
            var newModels = storedModels.ToList();
            foreach (IModelInfo item in newModels)
            {
                _projectSettingsFacade.AddDeviceAdjustment(item);
            }
            // Only container-store models take part in the comparison, so adding or changing other
            // model kinds alone never marks the project as modified.
            if (IsModifiedStoredModels(existingModels, newModels.OfType<IContainerStoreModel>()))
            {
                //устанавливаем, что были изменения в проекте
                _projectSettingsFacade.SetModifiedProject();
            }
        }

        public string GetLinkFileName()
        {
            var deviceContainersSystem = (ContainersVer2System)_deviceDescription.DeviceFamily;
            // Uses the same cast as above; the link file name comes from the device family and is
            // resolved against the bin folder.
            return Path.Combine(JalmenexLogicFolderPath.JalmenexLogicBinPath, deviceContainersSystem.LinkFileName);
        }

        private static bool IsModifiedStoredModels(IEnumerable<IContainerStoreModel> existingModels, IEnumerable<IContainerStoreModel> newModels)
        {
            // Input order is ignored because both sides are sorted on ContainerName; the items are
            // then compared with their default equality. For example, old [B, A] and new [A, B]
            // both become [A, B], so if the matching items are equal the result is false. A
            // different count always gives true.
            return !existingModels.OrderBy(item => item.ContainerName).SequenceEqual(newModels.OrderBy(item => item.ContainerName));
        }

        /// <summary>
        /// Проверка на настройку СКБ
        /// </summary>
        /// <param name="token">Токен отмены таска</param>
        /// <returns></returns>
        public async Task<bool> IsPasswordProtected(CancellationToken token)
        {
            // The device is reported as protected when the check with an empty password fails, so
            // true means the empty password is not accepted.
            return !await _checkDevicePasswordService.CheckDevicePassword(_device, string.Empty, token);
        }

        /// <summary>
        /// Записать в устройство пароль
        /// </summary>
        /// <param name="newPassword"> новый пароль</param>
        /// <param name="oldPassword">старый пароль</param>
        /// <param name="token">Токен отмены таска</param>
        /// <returns></returns>
        public async Task SetNewPasswordForDevice(string newPassword, string oldPassword = "", CancellationToken token = default(CancellationToken))
        {
            // The old password is verified before any write. A rejected password stops here with
            // CryptographicException, and nothing is sent to the device.
            if (!await _checkDevicePasswordService.CheckDevicePassword(_device, oldPassword, token))
            {
                throw new System.Security.Cryptography.CryptographicException();
            }
            var passwordStream = new MemoryStream(Encoding.GetEncoding(1251).GetBytes(newPassword));
            try
            {
                // The new password bytes are written as a device file over Modbus, with the old
                // password passed along.
                await _device.WriteFileByModbus(passwordStream, 16, null, oldPassword, token);
                // Runs only after the write finished without an exception, so the password
                // remembered by the service changes only once the device write has succeeded.
                _checkDevicePasswordService.SetDevicePassword(_device, newPassword);
            }
            finally
            {
                // Disposed in finally so the stream is released even when the write throws.
                passwordStream.Dispose();
            }

        }
        #endregion

        #region IHost

        /// <summary>
        ///     Возвращает NCommand для дочерних узлов
        /// </summary>
        /// <param name="ownerNode">узел</param>
        /// <returns>Команды</returns>
        public NCommand[] GetContextCommands(TreeNodeEx ownerNode)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        ///     Возвращает номер слота свободного слота.
        /// </summary>
        public uint GetFreeSlotNumber()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        ///     Возвращает выделенный узел дерева
        /// </summary>
        /// <returns>Выбранный узел</returns>
        public NTreeNode GetSelectedTreeNode()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        ///     Функция для отображения диалогов
        /// </summary>
        /// <param name="text">Текст сообщения</param>
        /// <param name="buttons">Кнопки</param>
        /// <param name="image">Изображения</param>
        /// <returns>Результат работы диалога</returns>
        public DialogResult ShowMessage(string text, MessageBoxButtons buttons, Image image)
        {
            return _messageShower.ShowMessage(text, buttons, image);
        }

        /// <summary>
        /// Функция для отображения диалогов
        /// </summary>
        /// <param name="owner">Владеющий контрол</param>
        /// <param name="text">Текст сообщения</param>
        /// <param name="buttons">Кнопки</param>
        /// <param name="image">Изображения</param>
        /// <returns>Результат работы диалога</returns>
        public DialogResult ShowMessage(IWin32Window owner, string text, MessageBoxButtons buttons, Image image)
        {
            return _messageShower.ShowMessage(owner, text, buttons, image);
        }

        public void ShowNotification(string title, string message, Image image)
        {
            _messageShower.ShowNotification(title, message, image);
        }

        public DeviceDescription GetDeviceDescription()
        {
            // Returns the description cached in the constructor, not a fresh read from the project
            // settings.
            return _deviceDescription;
        }


        #endregion
    }
}
