using DomainTemplates;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.DomainLayer.OnlineResources.Events;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.OnlineResources
{
    /// <summary>
    /// Класс, реализующий обработку события завершения загрузки офлайн компонента.
    /// </summary>
    public class OnlineComponentLoadedEventHandler : IDomainEventHandler<OnlineComponentLoadedEvent>
    {
        private readonly IComponentLocalLibraryPresenter _presenter;
        private readonly ISpecification<ComponentMetaDataBase> _componentExistsSpecification;

        /// <summary>
        /// Конструктор класса <see cref="OnlineComponentLoadedEventHandler"/>.
        /// </summary>
        /// <param name="presenter">Интерфейс представления списка офлайн компонентов.</param>
        /// <param name="componentExistsSpecification">Спецификация, проверяющая, что компонент уже подключен к проекту.</param>
        public OnlineComponentLoadedEventHandler(IComponentLocalLibraryPresenter presenter, ISpecification<ComponentMetaDataBase> componentExistsSpecification)
        {
            _presenter = presenter;
            _componentExistsSpecification = componentExistsSpecification;
        }

        /// <summary>
        /// Обрабатывает событие окончания загрузки офлайн компонента, добавляя новый компонент в список компонентов.
        /// </summary>
        /// <param name="event">Событие окончания загрузки офлайн компонента.</param>
        public void Handle(OnlineComponentLoadedEvent @event)
        {
            // The component is added to the presenter first. The steps below then change the same
            // metadata object.
            AddComponentToDictionary(@event.ComponentMetaData, @event.MinRequiredVersion, @event.ComponentFileName);
            // This tag must be set before initialization, which runs last.
            AddTagToComponent(@event.ComponentMetaData);
            // The project state is set from the specification here, not taken from the event.
            SetComponentProjectStatus(@event.ComponentMetaData);
            // This runs after the tag and project state are set.
            InitializeComponent(@event.ComponentMetaData);
        }

        /// <summary>
        /// Метод для добавления компонента в словарь компонентов.
        /// </summary>
        /// <param name="metaData">Метаданные компонента.</param>
        /// <param name="minRequiredVersion">Минимально требуемая версия компонента для работы с текущим приложением.</param>
        /// <param name="componentFileName">Имя файла, в котором будут храниться данные компонента в случае его добавления в список компонентов.</param>
        private void AddComponentToDictionary(ComponentMetaDataBase metaData, string minRequiredVersion, string componentFileName)
            => _presenter.AddComponentToDictionary(metaData, minRequiredVersion, componentFileName);

        /// <summary>
        /// Метод для добавления тега к компоненту.
        /// </summary>
        /// <param name="metaData">Метаданные компонента.</param>
        private static void AddTagToComponent(ComponentMetaDataBase metaData)
        {
            // A null or empty group name gets the "group missing" tag, so every component carries
            // one group tag.
            metaData.Tags.Add(string.IsNullOrEmpty(metaData.GroupName)
                            ? Resources.ComponentGroupMissing
                            : metaData.GroupName);
        }

        /// <summary>
        /// Метод для определения подключения загруженного компонента к проекту.
        /// </summary>
        /// <param name="metaData">Метаданные компонента.</param>
        private void SetComponentProjectStatus(ComponentMetaDataBase metaData)
            => metaData.InProjectState = _componentExistsSpecification.IsSatisfied(metaData);

        /// <summary>
        /// Метод для инициализации компонента.
        /// </summary>
        /// <param name="metaData">Метаданные компонента.</param>
        private void InitializeComponent(ComponentMetaDataBase metaData)
            => _presenter.InitializeComponent(metaData);
    }
}
