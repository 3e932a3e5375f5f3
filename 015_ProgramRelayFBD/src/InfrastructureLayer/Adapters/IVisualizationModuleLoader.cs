using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    /// <summary>
    /// Предоставляет метод загрузки модуля визуализации
    /// </summary>
    public interface IVisualizationModuleLoader
    {
        /// <summary>
        /// Загружает модуль визуализации по расположению файла и пространству имён, если 
        /// визуализация будет корректно загружена - текущая будет выгружена
        /// </summary>
        IModuleVisualization LoadVisualizationModule(string fileName, string nameClass, FormPresenter mainPresenter);
    }
}
