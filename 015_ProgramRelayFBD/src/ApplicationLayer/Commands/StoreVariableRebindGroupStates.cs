using Jalmenex.ProgrammableRelay;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.ApplicationLayer.Commands
{
    /// <summary>
    /// Сохранённое состояние привязки ссылки на переменную.
    /// </summary>
    internal sealed class StoreVariableBindingSnapshot
    {
        /// <summary>
        /// Переменная, на которую должна ссылаться связь группы.
        /// </summary>
        public BaseVariableInfo VariableInfo { get; }

        /// <summary>
        /// Связанный элемент, ссылка назначения которого должна быть очищена.
        /// </summary>
        public Element Element { get; }

        /// <summary>
        /// Инициализирует состояние привязки ссылки на переменную.
        /// </summary>
        /// <param name="variableInfo">Переменная, на которую должна ссылаться связь группы.</param>
        /// <param name="element">Связанный элемент, ссылка назначения которого должна быть очищена.</param>
        public StoreVariableBindingSnapshot(BaseVariableInfo variableInfo, Element element)
        {
            // A saved binding: the variable a group link must point to and the element whose
            // target is cleared. Neither may be null.
            VariableInfo = variableInfo ?? throw new ArgumentNullException(nameof(variableInfo));
            Element = element ?? throw new ArgumentNullException(nameof(element));
        }
    }

    /// <summary>
    /// Фиксированное состояние привязок группы переменных назначения.
    /// </summary>
    internal sealed class StoreVariableRebindGroupSnapshot
    {
        /// <summary>
        /// Уникальный идентификатор переименованной группы переменных.
        /// </summary>
        public Guid GroupUniqueId => GroupVariableInfo.UniqueId;

        /// <summary>
        /// Переименованная переменная.
        /// </summary>
        public BaseVariableInfo GroupVariableInfo { get; }

        /// <summary>
        /// Переменные групп и ссылки всех входящих в них связей.
        /// </summary>
        public IReadOnlyCollection<StoreVariableBindingSnapshot> Bindings { get; }

        /// <summary>
        /// Инициализирует фиксированное состояние привязок группы переменных назначения.
        /// </summary>
        /// <param name="rebindGroupVariableInfo">Переименованная переменная.</param>
        /// <param name="bindings">Переменные групп и ссылки всех входящих в них связей.</param>
        public StoreVariableRebindGroupSnapshot(BaseVariableInfo rebindGroupVariableInfo, IEnumerable<StoreVariableBindingSnapshot> bindings)
        {
            // Bindings are copied to an array so the snapshot stays fixed after it is created.
            GroupVariableInfo = rebindGroupVariableInfo ?? throw new ArgumentNullException(nameof(rebindGroupVariableInfo));
            Bindings = bindings?.ToArray() ?? throw new ArgumentNullException(nameof(bindings));
        }
    }

    /// <summary>
    /// Предыдущее и текущее состояние переписанной группы переменных назначения.
    /// </summary>
    internal sealed class StoreVariableRebindChange
    {
        /// <summary>
        /// Уникальный идентификатор переписанной группы переменных.
        /// </summary>
        public Guid GroupUniqueId => PreviousSnapshot.GroupUniqueId;

        /// <summary>
        /// Предыдущее состояние переписанной группы переменных.
        /// </summary>
        public StoreVariableRebindGroupSnapshot PreviousSnapshot { get; }

        /// <summary>
        /// Текущее состояние переписанной группы переменных.
        /// </summary>
        public StoreVariableRebindGroupSnapshot CurrentSnapshot { get; }

        /// <summary>
        /// Инициализирует переменную хранящую предыдущее и текущее состояние переписанной группы переменных назначения.
        /// </summary>
        /// <param name="previousSnapshot">Предыдущее состояние группы переменных.</param>
        /// <param name="currentSnapshot">Текущее состояние группы переменных.</param>
        public StoreVariableRebindChange(StoreVariableRebindGroupSnapshot previousSnapshot, StoreVariableRebindGroupSnapshot currentSnapshot)
        {
            // The group id comes from the previous snapshot. Nothing here checks that both
            // snapshots belong to the same group.
            PreviousSnapshot = previousSnapshot ?? throw new ArgumentNullException(nameof(previousSnapshot));
            CurrentSnapshot = currentSnapshot ?? throw new ArgumentNullException(nameof(currentSnapshot));
        }
    }
}
