using ProgramRelayFBD.ApplicationLayer.SchemeEditor;

namespace ProgramRelayFBD.ApplicationLayer.ST
{
    /// <summary>
    /// Отображает панель использования функций в проекте
    /// </summary>
    public interface IShowFunctionUsagesService
    {
        /// <summary>
        /// Находит данные об использовании функции в проекте и отображает их. В проекте должна быть функция, иначе не сработает, 
        /// т.к. используется документ, где содержится проект
        /// </summary>
        /// <param name="functionUId">Идентификатор функции, для которой следует отобразить данные</param>
        /// <param name="projectDocument">Документ проекта</param>
        /// <param name="usagesPanelPresenter">Презентер панели использования функций</param>
        void ShowByUniqueId(System.Guid functionUId, DrawingDocument projectDocument, IUsagesPanelPresenter usagesPanelPresenter);
    }
}
