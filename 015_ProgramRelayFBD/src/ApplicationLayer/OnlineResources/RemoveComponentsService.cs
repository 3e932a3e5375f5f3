using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.ApplicationLayer.OnlineResources.BoundaryObjects;
using ProgramRelayFBD.Properties;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.ApplicationLayer.OnlineResources
{
    /// <summary>
    /// Класс, реализующий бизнес-логику по удалению компонентов из списка.
    /// </summary>
    public class RemoveComponentsService
    {
        private readonly IDeleteFileService _deleteFileService;

        /// <summary>
        /// Конструктор класса <see cref="RemoveComponentsService"/>.
        /// </summary>
        /// <param name="deleteFileService">Сервис для удаления файла компонента.</param>
        public RemoveComponentsService(IDeleteFileService deleteFileService)
        {
            _deleteFileService = deleteFileService;
        }

        /// <summary>
        /// Удаляет переданные компоненты из библиотеки.
        /// </summary>
        /// <param name="selectedComponents">Отмеченные пользователем компоненты.</param>
        /// <param name="localLibraryPresenter">Интерфейс для управления списком компонентов.</param>
        public void Remove(IEnumerable<ComponentMetaDataBase> selectedComponents, IComponentLocalLibraryPresenter localLibraryPresenter)
        {
            // This is a snapshot, because RemoveComponent changes the presenter's list while the
            // loop runs.
            foreach (var component in selectedComponents.ToList())
            {
                try
                {
                    var filePath = localLibraryPresenter.GetComponentFileName(LocalLibraryComponentData.FromMetaData(component));
                    // The file is deleted before the list entry is removed. If deletion throws,
                    // the component stays listed and an error is logged.
                    _deleteFileService.Delete(filePath);

                    localLibraryPresenter.RemoveComponent(component);
                    localLibraryPresenter.AddSuccess(string.Format(Resources.ComponentRemoved, component.Name));
                }
                catch (Exception)
                {
                    localLibraryPresenter.AddErrorToLog(string.Format(Resources.ComponentRemoveError, component.Name));
                }
            }
        }
    }
}
