using System;
using System.Collections.Generic;
using System.Linq;
using Nevron.GraphicsCore;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.DrawingDocumentAggregate
{
    /// <summary>
    /// Снимок <see cref="DrawingDocument"/>
    /// </summary>
    /// <remarks>Основное предназначение - обеспечить сохранение данных при синхронизации с другими платформами</remarks>
    public sealed class DrawingDocumentSnapshot
    {
        /// <summary>
        /// Captures the state of the document so it can be kept while synchronizing with other
        /// platforms. The variable infos and the catalog sections are copied into arrays.
        /// </summary>
        public DrawingDocumentSnapshot(
            Guid uniqueId,
            NRectangleF bounds,
            string applicationVersionCreated,
            IEnumerable<BaseVariableInfo> variableInfos,
            IEnumerable<VariableCatalogSection> variableCatalogSections,
            string lastChangingApplicationVersion,
            DeviceDescription deviceDescription,
            NRectangleF rectMove,
            string keyFileName)
        {
            UniqueId = uniqueId;
            Bounds = bounds;
            ApplicationVersionCreated = applicationVersionCreated;
            LastChangingApplicationVersion = lastChangingApplicationVersion;
            DeviceDescription = deviceDescription;
            // The rectMove parameter becomes WorkRectangle. According to the property doc, it is
            // NRectangleF.Empty until a value has been set.
            WorkRectangle = rectMove;
            // According to the property doc, this is always null at the moment, because key files
            // are not supported yet.
            KeyFileName = keyFileName;
            UniqueId = uniqueId;
            // Copying the variable infos and the catalog sections means later changes to the
            // document's collections do not change the snapshot.
            VariableInfos = variableInfos.ToArray();
            VariableCatalogSections = variableCatalogSections.ToArray();
        }

        /// <summary>
        /// Текущий идентификатор <see cref="IAggregateRoot"/> - <see cref="DrawingDocument"/>
        /// </summary>
        public Guid UniqueId { get; }

        /// <summary>
        /// Текущие границы документа
        /// </summary>
        public NRectangleF Bounds { get; }

        /// <summary>
        /// Возвращает версию приложения в котором создан проект
        /// </summary>
        public string ApplicationVersionCreated { get; }

        /// <summary>
        /// Возвращает информацию о переменных
        /// </summary>
        public BaseVariableInfo[] VariableInfos { get; }

        /// <summary>
        /// Возвращает информацию о секциях каталога переменных
        /// </summary>
        public VariableCatalogSection[] VariableCatalogSections { get; }

        /// <summary>
        /// Возвращает версию приложения на которой сохранялся проект.
        /// <remarks>
        /// Внимание! Самая верхняя версия приложения
        /// </remarks>
        /// </summary>
        public string LastChangingApplicationVersion { get; }

        /// <summary>
        /// Возвращает описание устройства
        /// </summary>
        public DeviceDescription DeviceDescription { get; }

        /// <summary>
        /// Возвращает размер прямоугольника, ограничивающего область координат
        /// для перемещения объектов по <see cref="DrawingPage"/> документу<br></br>
        /// Равен Nevron.GraphicsCore.NRectangleF.Empty пока не было указано значение
        /// </summary>
        public NRectangleF WorkRectangle { get; }

        /// <summary>
        /// Возвращает путь к файлу с ключом доступа
        /// <remarks>Пока не поддерживается, по этой причине внутреннее значение
        /// всегда равно null</remarks>
        /// </summary>
        public string KeyFileName { get; }
    }
}
