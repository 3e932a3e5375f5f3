namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariableListPanel
{
    using System;
    /// <summary>
    /// Ключ таблицы.
    /// </summary>
    internal sealed class CatalogSelectionKey : IEquatable<CatalogSelectionKey>
    {
        /// <summary>
        /// Создает экземпляр класса.
        /// </summary>
        /// <param name="uniqueId"> Идентификатор. </param>
        /// <param name="variableMetaType"> Мета тип переменной. </param>
        /// <param name="deviceId"> Идентификатор устройства. </param>
        private CatalogSelectionKey(Guid uniqueId, VariableMetaType variableMetaType, Guid? deviceId)
        {
            // Equality and hashing read these three values, so they are set only here and never
            // change, which keeps a key stable inside a hash set or dictionary.
            this.UniqueId = uniqueId;
            this.VariableMetaType = variableMetaType;
            this.DeviceId = deviceId;
        }

        /// <summary>
        /// Гарантирует создание неопределенного ключа.
        /// </summary>
        /// <returns> Неопределенный ключ. </returns>
        public static CatalogSelectionKey AsEmpty() =>
            new(Guid.Empty, VariableMetaType.None, null);

        /// <summary>
        /// Создать ключ по списку.
        /// </summary>
        /// <param name="catalogSection"> Список. </param>
        public static CatalogSelectionKey From(VariableCatalogSection catalogSection)
        {
            // A null section cannot be turned into a key, so the failure is reported at once
            // rather than later, when its properties are read.
            if (catalogSection == null)
            {
                throw new ArgumentNullException(nameof(catalogSection));
            }
            return new(catalogSection.UniqueId, catalogSection.VariableMetaType, catalogSection.DeviceId);
        }
        /// <summary>
        /// Уникальный идентификатор.
        /// </summary>
        public Guid UniqueId { get; }

        /// <summary>
        /// Мета тип переменной.
        /// </summary>
        public VariableMetaType VariableMetaType { get; }

        /// <summary>
        /// Идентификатор устройства.
        /// </summary>
        public Guid? DeviceId { get; }
        /// <summary>
        /// Сравнить на равенство.
        /// </summary>
        /// <param name="other"> Другой элемент. </param>
        public bool Equals(CatalogSelectionKey? other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Keys built from separate sections are equal when all three values match. Two null
            // device ids count as equal, but a null id never equals a set one.
            return this.UniqueId.Equals(other.UniqueId)
                && this.VariableMetaType == other.VariableMetaType
                && Nullable.Equals(this.DeviceId, other.DeviceId);
        }

        /// <inheritdoc/>
        public override bool Equals(object? obj) => Equals(obj as CatalogSelectionKey);
        /// <inheritdoc/>
        public override int GetHashCode() => HashCode.Combine(this.UniqueId, this.VariableMetaType, this.DeviceId);
    }
}
