using System;
using System.Collections.Generic;
using ProgramRelayFBD.DomainLayer.Interfaces;

namespace ProgramRelayFBD.DomainLayer.Services.PasteToDiagram
{
    /// <summary>
    /// Адаптер переменных для вставки в проект.
    /// Преобразует переменные из проекта или макроса так,
    /// чтобы они корректно вставлялись с учётом текущих переменных в документе.
    /// </summary>
    internal abstract class VariableToProjectAdapter
    {
        /// <summary>
        /// Адаптирует переменную для вставки с учётом текущих переменных документа.
        /// </summary>
        /// <param name="variable">Переменная, которую нужно вставить.</param>
        /// <param name="currentVariables">Список текущих переменных в документе.</param>
        /// <returns>
        /// Переменная, готовая к вставке в документ.
        /// Может быть новым объектом, если для неё потребовался новый ID.
        /// </returns>
        public abstract BaseVariableInfo AdaptVariable(BaseVariableInfo variable, IEnumerable<BaseVariableInfo> currentVariables);

        /// <summary>
        /// Возвращает набор адаптеров, подходящих для вставки на <see cref="DrawingDocument"/>.
        /// </summary>
        /// <param name="networkDevicesInfo">
        /// Информация о сетевых устройствах.
        /// Необходима для корректного преобразования сетевых переменных
        /// при вставке в FBD-документ.
        /// </param>
        /// <returns>
        /// Перечень адаптеров <see cref="VariableToProjectAdapter"/>, применяемых при вставке в документ.
        /// </returns>
        public static IEnumerable<VariableToProjectAdapter> GetVariableAdaptersForDocument(INetworkDevicesInfo networkDevicesInfo)
        {
            // The network adapter is added last, so network variables are renamed by the common
            // adapters before their device binding is done.
            var adapters = GetCommonVariableAdapters();
            adapters.Add(new NetworkVariableAdapter(networkDevicesInfo ?? throw new ArgumentNullException(nameof(networkDevicesInfo))));
            return adapters;
        }

        /// <summary>
        /// Возвращает набор адаптеров, подходящих для вставки на <see cref="Macro"/>.
        /// </summary>
        /// <returns>Перечень адаптеров <see cref="VariableToProjectAdapter"/>, применяемых при вставке в макрос.</returns>
        public static IEnumerable<VariableToProjectAdapter> GetVariableAdaptersForMacro() => GetCommonVariableAdapters();

        /// <summary>
        /// A new list on every call lets the document variant add to it without touching the macro
        /// set.
        /// </summary>
        private static List<VariableToProjectAdapter> GetCommonVariableAdapters() => new()
        {
            new CloneVariableOnSameIdAndDifferentType(),
            new ArrayVariableAdapter()
        };
    }
}
