/*
 * Wraps a RAM array variable descriptor for display and editing in an NDataGridView row. Name and
 * retain edits are written to the descriptor and then copied to the element rows. Element rows are
 * found by scanning the grid's bound items for element decorators whose descriptor's Parent is
 * this array. A type change is not applied in place but passed to the replace-array service with
 * the owning table.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using Jalmenex.General;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;

namespace ProgramRelayFBD
{
    /// <summary>
    ///     Декоратор для массива переменной, определенной в памяти
    /// </summary>
    internal sealed class RamArrayVariableInfoDecorator : BaseRamVariableInfoDecorator
    {
        #region Поля

        /// <summary>
        ///     Сервис замены массива переменной
        /// </summary>
        private readonly IReplaceArrayByVariableService _replaceArrayByVariableService;

        #endregion

        #region Свойства

        /// <summary>
        ///     Имя переменной
        /// </summary>
        public override string NameVariable
        {
            get => _infoVariable.NameVariable;
            set
            {
                // Nothing happens when the name is unchanged, blank, or vetoed by
                // OnNameVariableChanging. The check runs on the name after forbidden
                // characters are stripped.
                if (string.IsNullOrWhiteSpace(value))
                    return;

                string variableName = RemoveForbiddenCharactersFromName(value);
                if (string.IsNullOrWhiteSpace(variableName) ||
                    string.Equals(_infoVariable.NameVariable, variableName, StringComparison.CurrentCulture) ||
                    !OnNameVariableChanging(variableName))
                    return;

                // The descriptor is renamed and OnNameVariableChanged raised before the elements
                // are touched, so each element row gets the same cleaned name through its own
                // setter.
                _infoVariable.NameVariable = variableName;
                OnNameVariableChanged();

                GetArrayElements()
                    .ForEach(decorator => { decorator.NameVariable = variableName; });

                IsModified = true;
            }
        }

        /// <summary>
        ///     Тип переменной
        /// </summary>
        public override VariableType TypeVariable
        {
            get => _infoVariable.TypeVariable;
            set
            {
                // The descriptor is not changed here. The service gets its id, the new type and
                // the grid's parent as an IArrayVariableTable, or null when the parent is not one.
                if (_infoVariable.TypeVariable == value)
                    return;

                _replaceArrayByVariableService.ChangeType(
                    InfoVariable.UniqueId,
                    value,
                    _dataGrid.Parent as IArrayVariableTable);
            }
        }

        /// <summary>
        ///     Сохранение в памяти и восстановление переменной после отключения питания
        /// </summary>
        public override bool IsRetain
        {
            get => _infoVariable.IsRetain;
            set
            {
                if (_infoVariable.IsRetain == value)
                    return;
                // CanSetRetain can refuse, and then the flag, IsModified and the grid stay
                // unchanged.
                if (!CanSetRetain(_variableReferenceService, _dataGrid))
                    return;

                _infoVariable.IsRetain = value;
                IsModified = true;
                // Runs after the flag is stored, so the STORE elements read the new retain value.
                UpdateWritingElement();

                // Обновление колонки Значение
                DataGridViewRow row = _dataGrid.CurrentRow;
                // With no current row, the cell update is skipped, but the element rows are still
                // updated.
                if (row != null)
                {
                    DataGridViewCell cell = row.Cells["DefaultValue"];
                    // The value cell is editable only while retain is on, and InvalidateCell
                    // repaints it at once.
                    cell.ReadOnly = !value;
                    _dataGrid.InvalidateCell(cell);
                }

                // Обновление экземпляров переменных
                GetArrayElements().ForEach(variable => variable.IsRetain = value);
            }
        }

        /// <summary>
        ///     Значение
        /// </summary>
        public override object DefaultValue
        {
            // The array row always shows 0, but the setter still range-checks against the
            // descriptor. Say MinValue is 0 and MaxValue is 255: setting 300 fails TrySetValue and
            // throws OverflowException naming 0 and 255, leaving IsModified as it was.
            get => 0;
            set
            {
                if (!_infoVariable.DefaultValue.TrySetValue(value))
                    throw new OverflowException(string.Format(Properties.Resources.ParameterValueMustBeInRange,
                        _infoVariable.DefaultValue.MinValue, _infoVariable.DefaultValue.MaxValue));
                IsModified = true;
            }
        }

        public override string IsUsedAsString
        {
            get
            {
                if (_infoVariable.IsUsedInProject)
                    return Properties.Resources.String175;

                return Properties.Resources.No;
            }
        }

        public override string Comment
        {
            get => _infoVariable.Comment;
            set
            {
                // An equal comment, compared with current-culture rules, does not mark the row as
                // modified.
                if (string.Equals(_infoVariable.Comment, value, StringComparison.CurrentCulture))
                    return;
                _infoVariable.Comment = value;
                IsModified = true;
            }
        }

        /// <summary>
        ///     Тип массива
        /// </summary>
        [Browsable(false)]
        public ArrayType ArrayType => ((ArrayVariableInfo)InfoVariable).ArrayType;

        /// <summary>
        ///     Развернут ли массив
        /// </summary>
        [Browsable(false)]
        public bool IsExpanded { get; set; } = true;

        #endregion

        #region Конструктор

        /// <summary>
        /// The base keeps the descriptor, grid and reference service; only the replace-array
        /// service is stored here, for TypeVariable.
        /// </summary>
        internal RamArrayVariableInfoDecorator(BaseVariableInfo info,
            NDataGridView dataGrid,
            IVariableReferenceService variableReferenceService,
            IReplaceArrayByVariableService replaceArrayByVariableService) : base(
            info,
            dataGrid,
            variableReferenceService)
        {
            _replaceArrayByVariableService = replaceArrayByVariableService;
        }

        #endregion

        private IEnumerable<RamArrayElementVariableInfoDecorator> GetArrayElements()
        {
            // The query is lazy, so each enumeration rescans the current rows. OfType drops rows
            // with no bound item and rows bound to other decorator types.
            return _dataGrid.Rows.Cast<DataGridViewRow>()
                .Select(row => row.DataBoundItem)
                .OfType<RamArrayElementVariableInfoDecorator>()
                .Where(decorator =>
                    decorator.InfoVariable is ArrayElementVariableInfo element && element.Parent == _infoVariable);
        }

        private void UpdateWritingElement()
        {
            // A descriptor that is not an ArrayVariableInfo has nothing to refresh.
            if (_infoVariable is not ArrayVariableInfo arrayVariable)
                return;

            // When WritingElement is a STORE element, only it is refreshed. Otherwise every STORE
            // item in WritingArrayElements is refreshed.
            if (arrayVariable.WritingElement is ElementVarSTORE element)
                element.UpdateByRetain();
            else
                arrayVariable.WritingArrayElements.OfType<ElementVarSTORE>()
                    .ForEach(item => item.UpdateByRetain());
        }
    }
}
