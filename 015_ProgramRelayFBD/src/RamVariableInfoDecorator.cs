/*
 * Wraps a plain RAM variable descriptor for display and editing in an NDataGridView row. Most
 * setters first compare with the stored value or ask a base-class check, then write the descriptor
 * and set IsModified. The retain setter also refreshes the STORE writing element and the
 * DefaultValue cell. Choosing the Array type for a named variable hands the conversion to the
 * replace-variable service instead of changing the type in place.
 */
using System;
using System.Windows.Forms;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;

namespace ProgramRelayFBD
{
    /// <summary>
    ///     Декоратор для переменной, определенной в памяти
    /// </summary>
    internal sealed class RamVariableInfoDecorator : BaseRamVariableInfoDecorator
    {
        #region Поля

        /// <summary>
        ///     Сервис замены переменной массивом
        /// </summary>
        private readonly IReplaceVariableByArrayService _replaceVariableByArrayService;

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
                if (string.IsNullOrWhiteSpace(value))
                    return;

                // Forbidden characters are removed before the change check. Input that is left
                // blank by stripping is ignored.
                string variableName = RemoveForbiddenCharactersFromName(value);
                if (string.IsNullOrWhiteSpace(variableName) ||
                    string.Equals(_infoVariable.NameVariable, variableName, StringComparison.CurrentCulture) ||
                    !OnNameVariableChanging(variableName))
                    return;

                // OnNameVariableChanged is raised only after the descriptor already holds the new
                // name.
                _infoVariable.NameVariable = variableName;
                OnNameVariableChanged();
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
                // For a named variable, the service gets its id and the grid's parent as an
                // IArrayVariableTable, or null. An unnamed variable has its descriptor type set
                // directly, and any exception from that is caught and ignored. Neither branch sets
                // IsModified here.
                if (value == VariableType.Array)
                {
                    if (!string.IsNullOrEmpty(NameVariable))
                        _replaceVariableByArrayService.ChangeTypeToArray(
                            _infoVariable.UniqueId,
                            _dataGrid.Parent as IArrayVariableTable);

                    else if (string.IsNullOrEmpty(NameVariable))
                        try
                        {
                            _infoVariable.TypeVariable = value;
                        }
                        catch
                        {
                            // ignored
                        }
                }
                else
                {
                    // Other types need CanChangeVariableInfoType's approval. On approval the type
                    // is stored, IsModified set and NotifyVariableTypeChanged raised last.
                    if (!CanChangeVariableInfoType(value, _variableReferenceService, _dataGrid))
                        return;
                    _infoVariable.TypeVariable = value;
                    IsModified = true;
                    NotifyVariableTypeChanged();
                }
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
                // CanSetRetain can refuse before anything is written.
                if (!CanSetRetain(_variableReferenceService, _dataGrid))
                    return;

                _infoVariable.IsRetain = value;
                IsModified = true;
                UpdateWritingElement();

                //обновление значения
                DataGridViewRow row = _dataGrid.CurrentRow;
                // With no current row, the flag and writing element are already updated; only the
                // cell refresh is skipped.
                if (row == null)
                    return;

                DataGridViewCell cell = row.Cells["DefaultValue"];
                // The value cell is editable only while retain is on.
                cell.ReadOnly = !value;
                _dataGrid.InvalidateCell(cell);
            }
        }

        /// <summary>
        ///     Значение
        /// </summary>
        public override object DefaultValue
        {
            // Unlike the array decorator, the stored default value is shown here.
            get => _infoVariable.DefaultValue.Value;
            set
            {
                // Say the range is 0 to 255: setting 300 fails TrySetValue and throws
                // OverflowException naming those bounds, and IsModified is not set.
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
                // An equal comment under current-culture rules leaves IsModified untouched.
                if (string.Equals(_infoVariable.Comment, value, StringComparison.CurrentCulture))
                    return;
                _infoVariable.Comment = value;
                IsModified = true;
            }
        }

        #endregion

        #region Конструктор

        internal RamVariableInfoDecorator(BaseVariableInfo info,
            NDataGridView dataGrid,
            IVariableReferenceService variableReferenceService,
            IReplaceVariableByArrayService replaceVariableByArrayService) : base(
            info,
            dataGrid,
            variableReferenceService)
        {
            // Only the replace-variable service is stored here; the base keeps the descriptor,
            // grid and reference service.
            _replaceVariableByArrayService = replaceVariableByArrayService;
        }

        #endregion

        private void UpdateWritingElement()
        {
            // Only a STORE writing element is refreshed; any other kind is left as is.
            if (_infoVariable.WritingElement is ElementVarSTORE element)
                element.UpdateByRetain();
        }
    }
}
