/*
 * Maps a relay port connection to a flat store record and back. Saving copies the identifiers,
 * owner element, floating flag, name and the enum-valued port type, data type and position mode as
 * integers. Array-typed ports also carry an ArrayTypeStoreModel. CreatePort reverses this: it
 * picks an array or primitive port data type depending on whether ArrayType is set, builds the
 * connection, then restores its identity, floating flag and owner.
 */
using System;
using Nevron.Diagram;
using Nevron.GraphicsCore;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Variables;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Primitives
{
    public class PortStoreModel
    {
        #region Свойства

        /// <summary>
        /// Идентификатор порта.
        /// </summary>
        public Guid UniqueId { get; init; }

        /// <summary>
        /// Идентификатор примитива анкера.
        /// </summary>
        public Guid AnchorUniqueId { get; init; }

        /// <summary>
        /// Уникальный идентификатор примитива которому будет принадлежать порт.
        /// </summary>
        public Guid ElementOwnerUId { get; init; }

        /// <summary>
        /// Тип порта.
        /// </summary>
        public int PortType { get; init; }

        /// <summary>
        /// Тип данных порта.
        /// </summary>
        public int DataType { get; init; }

        /// <summary>
        /// Плавающий ли порт.
        /// </summary>
        public bool IsFloating { get; init; }

        /// <summary>
        /// Имя порта - используется для соединения порта переменной.
        /// </summary>
        public string Name { get; init; }

        /// <summary>
        /// Позиция порта на примитиве.
        /// </summary>
        public int PointIndexMode { get; init; }

        /// <summary>
        /// Тип массива порта.
        /// </summary>
        public ArrayTypeStoreModel ArrayType { get; init; }

        #endregion

        #region Методы

        /// <summary>
        /// DataType is read from TypeLine.DataType for every port, including array ports. ArrayType
        /// is filled only when TypeLine is an ArrayPortDataType and is null otherwise.
        /// </summary>
        internal static PortStoreModel From(PortConnection port)
        {
            var item = new PortStoreModel
            {
                UniqueId = port.UniqueId,
                AnchorUniqueId = port.AnchorUniqueId,
                ElementOwnerUId = port.UniqueIdElement,
                PortType = (int)port.TypePort,
                DataType = (int)port.TypeLine.DataType,
                IsFloating = port.IsPortFloating,
                Name = port.Name,
                PointIndexMode = (int)port.PointIndexMode,
                ArrayType = port.TypeLine is ArrayPortDataType dataType
                    ? ArrayTypeStoreModel.From(arrayType: dataType.ArrayType)
                    : null
            };
            return item;
        }

        public PortConnection CreatePort()
        {
            // A non-null ArrayType takes precedence, and the stored DataType is then ignored.
            // Otherwise DataType is cast back to VariableType. Enum.ToObject does not validate, so
            // an integer outside the enum produces an unnamed enum value instead of an error.
            PortDataType portDataType = this.ArrayType != null
                ? new ArrayPortDataType(this.ArrayType.CreateArrayType())
                : new PrimitivePortDataType(
                    dataType: (VariableType)Enum.ToObject(enumType: typeof(VariableType), this.DataType));
            // pmask is always passed as 0, because it is not part of the stored record. Port type
            // and position mode are cast back from their integers the same way as the data type.
            var portConnection = new PortConnection(
                anchorUniqueId: AnchorUniqueId, name: Name,
                pointIndexMode: (PointIndexMode)Enum.ToObject(typeof(PointIndexMode), PointIndexMode), 
                pmask:0,
                typePort: (PortType)Enum.ToObject(typeof(PortType), this.PortType), dto: portDataType)
            {
                // The saved UniqueId is assigned after the constructor runs, so the port always
                // ends up with its saved identity.
                UniqueId = UniqueId, 
                IsPortFloating = IsFloating
            };
            // Guid.Empty is treated as having no owner. In that case UniqueIdElement is left as
            // the constructor set it instead of being overwritten with the empty id.
            if (!Equals(ElementOwnerUId, Guid.Empty))
                portConnection.UniqueIdElement = ElementOwnerUId;
            return portConnection;
        }

        #endregion
    }
}
