using System.Collections.Generic;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer.ST;

namespace ProgramRelayFBD.ApplicationLayer.ST
{
    /// <summary>
    /// Находит у какх анных и где используется функция в проекте
    /// </summary>
    public interface IFindFunctionUsagesService
    {
        /// <summary>
        /// Находит данные об использовании функции в проекте. В проекте должна быть функция, иначе не сработает, 
        /// т.к. используется документ, где содержится проект.
        /// </summary>
        /// <param name="function"> Функция, для которой нужно найти использование</param>
        /// <param name="projectDocument"> Документ проекта</param>
        /// <returns>Данные об использовании функции в проекте</returns>
        IEnumerable<UsageData> FindByFunction( Function function, DrawingDocument projectDocument );

        /// <summary>
        /// Находит данные использования функции в проекте для окна наблюдения. В нём нужно использовать реальный id функции,
        /// т.к. в окне наблюдения он не играет своей роли. В проекте должна быть функция, иначе не сработает, 
        /// т.к. используется документ, где содержится проект.
        /// </summary>
        /// <param name="function"> Функция, для которой нужно найти использование</param>
        /// <param name="projectDocument"> Документ проекта</param>
        /// <returns>Данные об использовании функции в проекте</returns>
        IEnumerable<UsageData> FindForObservation( Function function, DrawingDocument projectDocument );
    }
}
