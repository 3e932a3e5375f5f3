using System.Collections.Generic;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.Interfaces
{
    /// <summary>
    /// Представляет контейнер для найденных модулей и доп модулей,
    /// поставляемых вместе с проектом.
    /// </summary>
    public interface IProjectModuleModelsContainer
    {
	    /// <summary>
		/// Возвращает информацию о доп модулях от корп сервера, 
	    /// а так же информацию о сохраненных в контроллере
		/// Экземплярах доп модулей
		/// </summary>
		IEnumerable<IModelInfo> GetDeviceAdjustments();

		/// <summary>
		/// Возвращает информацию о расширениях сервера
		/// </summary>
		IEnumerable<IModelInfo> GetDeviceExtensions();
	}
}
