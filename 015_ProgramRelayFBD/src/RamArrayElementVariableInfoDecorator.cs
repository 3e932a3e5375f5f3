using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;

namespace ProgramRelayFBD
{
    /// <summary>
    ///     Декоратор для элемента массива переменной, определенной в памяти; имя, тип и сохранение
    ///     в памяти элемент берет у массива
    /// </summary>
    internal sealed class RamArrayElementVariableInfoDecorator : BaseRamVariableInfoDecorator
    {
        private readonly ArrayVariableInfo _arrayVariable;

        internal RamArrayElementVariableInfoDecorator(ArrayElementVariableInfo info,
            ArrayVariableInfo arrayVariable,
            NDataGridView dataGrid,
            IVariableReferenceService variableReferenceService) : base(info, dataGrid, variableReferenceService)
        {
            _arrayVariable = arrayVariable;
        }

        /// <summary>
        ///     Массив, которому принадлежит элемент
        /// </summary>
        [Browsable(false)]
        public ArrayVariableInfo ArrayVariable => _arrayVariable;

        /// <summary>
        ///     Имя элемента следует за именем массива; новое имя массива только показывается
        /// </summary>
        public override string NameVariable
        {
            get => _infoVariable.NameVariable;
            set => OnNameVariableChanged();
        }

        public override VariableType TypeVariable
        {
            get => _infoVariable.TypeVariable;
            set
            {
            }
        }

        /// <summary>
        ///     Признак хранит массив; строка элемента только обновляет ячейку значения
        /// </summary>
        public override bool IsRetain
        {
            get => _arrayVariable.IsRetain;
            set
            {
                var row = _dataGrid.Rows.Cast<DataGridViewRow>()
                    .FirstOrDefault(item => ReferenceEquals(item.DataBoundItem, this));
                if (row == null)
                    return;

                DataGridViewCell cell = row.Cells["DefaultValue"];
                cell.ReadOnly = !value;
                _dataGrid.InvalidateCell(cell);
            }
        }

        /// <summary>
        ///     Значение элемента хранится и в самом элементе, и в значениях массива по его индексу
        /// </summary>
        public override object DefaultValue
        {
            get => _infoVariable.DefaultValue.Value;
            set
            {
                if (!_infoVariable.DefaultValue.TrySetValue(value))
                    throw new OverflowException(string.Format(Properties.Resources.ParameterValueMustBeInRange,
                        _infoVariable.DefaultValue.MinValue, _infoVariable.DefaultValue.MaxValue));

                _arrayVariable.UpdateDefaultValueByIndex(_infoVariable.DefaultValue.Value,
                    ((ArrayElementVariableInfo)_infoVariable).ElementIndex);
                IsModified = true;
            }
        }

        public override string IsUsedAsString =>
            _infoVariable.IsUsedInProject ? Properties.Resources.String175 : Properties.Resources.No;

        public override string Comment
        {
            get => _infoVariable.Comment;
            set
            {
                if (string.Equals(_infoVariable.Comment, value, StringComparison.CurrentCulture))
                    return;
                _infoVariable.Comment = value;
                IsModified = true;
            }
        }
    }
}
