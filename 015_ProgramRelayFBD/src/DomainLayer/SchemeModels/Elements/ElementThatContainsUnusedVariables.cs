using System;
using Jalmenex.Compiling;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements
{
    /// <summary>
    /// Служебный блок, который держит в программе переменную, не связанную с блоками схемы: при
    /// сборке он заводит её в программе, кода не добавляет.
    /// </summary>
    [Serializable]
    internal sealed class ElementThatContainsUnusedVariables : Element
    {
        private readonly BaseVariableInfo _variable;

        public ElementThatContainsUnusedVariables(BaseVariableInfo variable)
        {
            _variable = variable ?? throw new ArgumentNullException(nameof(variable));
            title = variable.NameVariable;
        }

        /// <summary>
        /// Переменная, которую держит блок.
        /// </summary>
        public BaseVariableInfo Variable => _variable;

        protected override void BuildToProgram(ProgramCode program, Jalmenex.Compiling.ICompiler compiler, ISynchronizationContext context)
        {
            _variable.GetRealVariable(program);
        }
    }
}
