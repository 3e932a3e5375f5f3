using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using Jalmenex.DeviceContainersVer2;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.ContainersVer2.InputOutputDescriptions;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.MessageBox;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2
{
    /// <summary>
    /// Содержит информацию об описании параметров устройства расширения ПР.
    /// </summary>
    public class ExtensionModuleInputOutputParameterHost : IInputOutputParameterHost
    {
        /// <summary>
        /// The description is stored as given, without a null check, and returned from
        /// GetDeviceDescription.
        /// </summary>
        private readonly DeviceDescription _deviceDescription;
        private readonly GetContainerInOutParameterDescriptionsService _getContainerInOutParameterDescriptions;

        /// <summary>
        /// Создает объект класса <see cref="ExtensionModuleInputOutputParameterHost" />.
        /// </summary>
        /// <param name="deviceDescription">Описание устройства.</param>
        public ExtensionModuleInputOutputParameterHost(
            DeviceDescription deviceDescription,
            IContainerTemplateRepository containerTemplateRepository,
            IDeviceDescriptionRepository deviceDescriptionRepository)
        {
            _deviceDescription = deviceDescription;
            // The description service is built here with a new section finder, so only the two
            // repositories come from the caller.
            _getContainerInOutParameterDescriptions = new GetContainerInOutParameterDescriptionsService(
                containerTemplateRepository,
                new FindDescriptorSectionService(), 
                deviceDescriptionRepository);
        }

        /// <summary>
        /// Откроет окно сообщения.
        /// </summary>
        /// <param name="text">Текст сообщения.</param>
        /// <param name="buttons">Тип кнопок в окне.</param>
        /// <param name="image">Отображаемое изображение.</param>
        /// <param name="owner">Владелец активной формы.</param>
        /// <param name="hyperLinkProcessor">Обработчик гиперссылок в тексте.</param>
        /// <param name="footer">Текст подвала.</param>
        /// <returns>Результат отображения.</returns>
        public DialogResult ShowMessage(
            string text,
            MessageBoxButtons buttons,
            Image image,
            IWin32Window owner = null,
            IHyperLinkProcessor hyperLinkProcessor = null,
            string footer = null)
        {
            // The caption is always the brand title; owner, hyperlink handler and footer are
            // passed on as given.
            return Jalmenex.MessageBox.MessageBoxEx.Show(text, Brand.Current.AppTitle, buttons, image, owner, hyperLinkProcessor, footer);
        }

        /// <summary>
        /// Notifications are not supported by this host and always throw.
        /// </summary>
        public void ShowNotification(string title, string message, Image image) => throw new NotSupportedException();

        /// <summary>
        /// Показать сообщение с об ошибке.
        /// </summary>
        /// <param name="exception">Объект исключения.</param>
        /// <param name="owner">Форма-владелец кодового окна.</param>
        public void ShowErrorMessageWithDetails(Exception exception, IWin32Window owner = null)
        {
            // The owner argument is not passed on to the message box.
            MessageBoxEx.ShowBaseErrorWithDetails(exception, Brand.Current.AppTitle);
        }

        /// <summary>
        /// Получает описание устройства.
        /// </summary>
        /// <returns>Описание устройства.</returns>
        public DeviceDescription GetDeviceDescription()
        {
            return _deviceDescription;
        }

        /// <summary>
        /// Получает команды для контекстного меню.
        /// </summary>
        /// <param name="ownerNode"> Узел-владелец команд.</param>
        /// <returns>Команды.</returns>
        public Nevron.UI.WinForm.Controls.NCommand[] GetContextCommands(TreeNodeEx ownerNode)
        {
            // Context menus are not supported for extension modules; this always throws.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Формирует описания параметров контейнера по описанию входных / выходных параметров.
        /// </summary>
        /// <param name="description">Описание входных / выходных параметров.</param>
        /// <returns>Последовательность описаний параметров контейнера.</returns>
        public IEnumerable<IContainerInputOutputParameterDescription> GetInOutContainerParameterDescriptions(
            InputOutputDescription description)
        {
            // Parameter descriptions come from the extension-module input/output description, not
            // from this host's device description.
            return _getContainerInOutParameterDescriptions.GetByExtensionModuleInputOutputDescription(description);
        }
    }
}
