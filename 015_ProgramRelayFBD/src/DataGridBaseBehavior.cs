using System;
using System.Drawing;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Поведение таблицы переменных: какие переменные она показывает, какой тип получает новая
    /// переменная и какие ячейки можно править.
    /// </summary>
    public abstract class DataGridBaseBehavior
    {
        /// <summary>
        /// Shows the rows of the variables that the behavior accepts.
        /// </summary>
        public void Filter(IFilterable<VariableInfoBaseDecorator> source) => Filter(source, null);

        /// <summary>
        /// Shows the rows of the variables that the behavior accepts and that the filter passes;
        /// a null filter passes all of them.
        /// </summary>
        public void Filter(IFilterable<VariableInfoBaseDecorator> source, Func<VariableInfoBaseDecorator, bool> filter)
        {
            source.Filter(item => IsVariableAccepted(item.InfoVariable) && (filter == null || filter(item)));
        }

        public abstract VariableType GetPreferVariableType();

        /// <summary>
        /// Variables that the behavior does not accept are painted as unavailable.
        /// </summary>
        public void OnCellPainting(DataGridViewCell cell, DataGridViewCellStyle cellStyle, NPalette palette)
        {
            if (cell.OwningRow.DataBoundItem is VariableInfoBaseDecorator decorator && !IsVariableAccepted(decorator.InfoVariable))
            {
                cellStyle.ForeColor = SystemColors.GrayText;
            }
        }

        /// <summary>
        /// False forbids editing the cell.
        /// </summary>
        public virtual bool OnCellBeginEdit(DataGridViewCell cell) => true;

        protected abstract bool IsVariableAccepted(BaseVariableInfo variableInfo);
    }
}
