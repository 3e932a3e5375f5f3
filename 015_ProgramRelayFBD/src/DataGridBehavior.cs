using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DomainTemplates;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Таблица выбора переменной для входа или выхода: показывает подходящие переменные, новая
    /// переменная получает нужный тип, тип меняется только среди допустимых.
    /// </summary>
    public class DataGridBehavior : DataGridBaseBehavior
    {
        private readonly ISpecification<BaseVariableInfo> _specification;
        private readonly VariableType _preferVariableType;
        private readonly IReadOnlyList<VariableType> _allowedVariableTypes;

        public DataGridBehavior(ISpecification<BaseVariableInfo> specification, VariableType preferVariableType,
            IEnumerable<VariableType> allowedVariableTypes)
        {
            _specification = specification;
            _preferVariableType = preferVariableType;
            _allowedVariableTypes = allowedVariableTypes?.ToList() ?? new List<VariableType> { preferVariableType };
        }

        public DataGridBehavior(VariableType variableType)
            : this(null, variableType, new[] { variableType })
        {
        }

        public override VariableType GetPreferVariableType() => _preferVariableType;

        /// <summary>
        /// The type of a variable is not edited when only one type is allowed.
        /// </summary>
        public override bool OnCellBeginEdit(DataGridViewCell cell) =>
            cell.OwningColumn.DataPropertyName != nameof(RemoteVariableDecorator.TypeVariable) || _allowedVariableTypes.Count > 1;

        protected override bool IsVariableAccepted(BaseVariableInfo variableInfo) => IsVariableAcceptedBy(variableInfo);

        internal bool IsVariableAcceptedBy(BaseVariableInfo variableInfo) =>
            _specification?.IsSatisfied(variableInfo) ?? _allowedVariableTypes.Contains(variableInfo.TypeVariable);
    }
}
