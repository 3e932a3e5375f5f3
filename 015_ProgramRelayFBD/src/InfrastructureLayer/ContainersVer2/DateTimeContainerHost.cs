using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;

namespace ProgramRelayFBD.InfrastructureLayer.ContainersVer2
{
    /// <summary>
    /// Представляет микроплату для работы с модулями применения дата-время.
    /// </summary>
    [Export(typeof(IModuleHost))]
    public class DateTimeContainerHost: IDateTimeContainerHost
    {
        /// <summary>
        /// The class is exported to MEF under the IModuleHost contract, not under its own type.
        /// </summary>
        private readonly IShowingMessage _messenger;
        private readonly Device _device;
        private readonly TimeContainerFactory _factory;
        /// <summary>
        /// Created on the first date-time read or write and then shared by both operations.
        /// </summary>
        private TimeContainer _timeContainer;

        /// <summary>
        /// Инициализирует объект.
        /// </summary>
        /// <param name="messenger">Предоставляет методы для вывода сообщений пользователю.</param>
        /// <param name="device">Предоставляет методы для связи с устройством и работы с модулями дата-время.</param>
        /// <param name="factory">Представляет фабрику создания файлового кодера.</param>
        public DateTimeContainerHost(IShowingMessage messenger, Device device, TimeContainerFactory factory)
        {
            this._messenger = messenger;
            this._device = device;
            this._factory = factory;
        }

        /// <summary>
        /// Показывает сообщение пользователю.
        /// </summary>
        /// <param name="text">Текст сообщения.</param>
        /// <param name="buttons">Кнопки.</param>
        /// <param name="image">Иконка.</param>
        /// <param name="owner">Окно-владелец.</param>
        /// <returns>Результат работы <see cref="DialogResult"/>.</returns>
        public DialogResult ShowMessage(string text, MessageBoxButtons buttons, System.Drawing.Image image, IWin32Window owner,
            Jalmenex.MessageBox.IHyperLinkProcessor hyperLinkProcessor = null, string footer = null)
        {
            // The message methods forward their arguments unchanged to the injected messenger.
            return this._messenger.ShowMessage(text, buttons, image, owner, hyperLinkProcessor, footer);
        }

        /// <summary>
        /// Показывает сообщение пользователю.
        /// </summary>
        /// <param name="text">Текст сообщения.</param>
        /// <param name="buttons">Кнопки.</param>
        /// <param name="image">Иконка.</param>
        /// <returns>Результат работы <see cref="DialogResult"/>.</returns>
        public DialogResult ShowMessage(string text, MessageBoxButtons buttons, System.Drawing.Image image)
        {
            return this._messenger.ShowMessage(text, buttons, image);
        }

        /// <summary>
        /// Показывает уведомление пользователю.
        /// </summary>
        /// <param name="title">Заголовок сообщения.</param>
        /// <param name="message">Текст сообщения.</param>
        /// <param name="image">Иконка.</param>
        public void ShowNotification(string title, string message, System.Drawing.Image image)
        {
            this._messenger.ShowNotification(title, message, image);
        }

        /// <summary>
        /// Выводит окно с сообщением об ошибке.
        /// </summary>
        /// <param name="exception">Исключение.</param>
        /// <param name="owner">Окно-владелец.</param>
        public void ShowErrorMessageWithDetails(System.Exception exception, IWin32Window owner)
        {
            this._messenger.ShowErrorMessageWithDetails(exception, owner);
        }

        /// <summary>
        /// Получает описание программируемого реле.
        /// </summary>
        /// <returns>Модель данных устройства для модуля.</returns>
        public DeviceDescription GetDeviceDescription()
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Предоставляет контекстное меню для формирования дерева конфигурации.
        /// </summary>
        /// <param name="ownerNode">Визуальный элемент дерева.</param>
        public NCommand[] GetContextCommands(TreeNodeEx ownerNode)
        {
            // Returns an empty array rather than null, so callers building the context menu add no
            // items.
            return new NCommand[0];
        }

        /// <summary>
        /// Получает номер свободного слота.
        /// </summary>
        /// <returns>
        /// Индекс слота.
        /// </returns>
        public uint GetFreeSlotNumber()
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Получает графический класс, который связывает программную реализацию и визуальный описатель.
        /// </summary>
        /// <returns>
        /// Графический класс дерева.
        /// </returns>
        public NTreeNode GetSelectedTreeNode()
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Асинхронно получает текущее дата и время устройства.
        /// </summary>
        /// <returns>Задача, срок действия которого истекает, когда получены данные.</returns>
        public Task<RealDateTime> ReadDateTimeAsync()
        {
            // Creates the time container from the factory on first use. Later reads and writes
            // reuse that instance.
            return this._device.ReadDateTimeAsync(this._timeContainer ?? (this._timeContainer = this._factory.CreateTimeContainer()), default);
        }

        /// <summary>
        /// Асинхронно записывает заданное время.
        /// </summary>
        /// <param name="realDateTime">Описатель реального времени.</param>
        /// <returns>Задача, срок действия которого истекает, когда буфер отправляется в устройство.</returns>
        public Task WriteDateTimeAsync(RealDateTime realDateTime)
        {
            return this._device.WriteDateTimeAsync(this._timeContainer ?? (this._timeContainer = this._factory.CreateTimeContainer()), realDateTime, default);
        }
    }
}
