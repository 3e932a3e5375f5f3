using System.Collections.Generic;
using System.Linq;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.Models;

namespace ProgramRelayFBD.Presenters
{
    /// <summary>
    /// Модель страницы служебных переменных: переменные только для чтения, одну из них выбирают.
    /// </summary>
    internal sealed class VariablesServicePresenter : VariableCollectionViewModel
    {
        public VariablesServicePresenter(IEnumerable<ServiceVariableInfo> serviceVariables)
            : base(serviceVariables.Select(variable => new ReadOnlyVariableInfoDecorator(variable)))
        {
        }
    }
}
