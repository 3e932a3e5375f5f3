using System.Threading.Tasks;
using DomainTemplates;
using ProgramRelayFBD.DomainLayer.OnlineResources.Events;

namespace ProgramRelayFBD.ApplicationLayer.OnlineResources
{
    /// <summary>
    /// Сервис показа окна менеджера компонентов.
    /// </summary>
    public class ShowComponentManagerService
    {
        private readonly IComponentsStatusSynchronizer _componentsStatusSynchronizer;

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="componentsStatusSynchronizer">Синхронизатор статусов родственных компонентов из локальной библиотеки компонентов и онлайн библиотеки.</param>
        public ShowComponentManagerService(IComponentsStatusSynchronizer componentsStatusSynchronizer)
        {
            _componentsStatusSynchronizer = componentsStatusSynchronizer;
        }

        /// <summary>
        /// Метод. Показывает окно менеджера компонентов.
        /// </summary>
        /// <param name="localLibraryPresenter">Интерфейс представления списка получаемых из файловой системы локальных компонентов.</param>
        /// <param name="onlineLibraryPresenter">Интерфейс представляения списка получаемых от сервера компонентов.</param>
        /// <param name="componentManager">Представление менеджера компонентов</param>
        /// <param name="componentLoadedEventHandler">Обработчик завершённой загрузки нового компонента в проект.</param>
        public async Task Show(
            IComponentLocalLibraryPresenter localLibraryPresenter,
            IOnlineComponentManagerPresenter onlineLibraryPresenter,
            IComponentManagerAdapter componentManager,
            IDomainEventHandler<OnlineComponentLoadedEvent> componentLoadedEventHandler)
        {
            // The handler is registered before the library loads, so load events raised while the
            // manager is used reach it. It is released when Show returns.
            using var _ = DomainEvents.RegisterHandler<OnlineComponentLoadedEvent>(b => componentLoadedEventHandler.Handle(b));
            await localLibraryPresenter.InitializeLocalLibrary();
            onlineLibraryPresenter.LoadOnlineComponentsInfo();
            componentManager.ShowView();

            // The synchronizer is cleared only after ShowView returns.
            _componentsStatusSynchronizer.Clear();
        }
    }
}
