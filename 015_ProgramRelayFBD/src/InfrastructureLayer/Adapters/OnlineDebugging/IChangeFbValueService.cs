/*
 * Shows a modal value editor for a function block, with one overload for each view model kind:
 * unsigned, float, bool, bool array and numeric array.
 */
using System.Windows.Forms;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineDebugging.ViewModels;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineDebugging
{
    /// <summary>
    /// Позволяет вызывать модальные диалоговые окна для установки значений ФБ
    /// </summary>
    interface IChangeFbValueService
    {
        /// <summary>
        /// The nullable bool result allows a third outcome besides true and false.
        /// </summary>
        public bool? ShowView(UintFbValueViewModel viewModel, IWin32Window parent);
        public bool? ShowView(FloatFbValueViewModel viewModel, IWin32Window parent);
        public bool? ShowView(BoolFbValueViewModel viewModel, IWin32Window parent);
        public bool? ShowView(BoolArrayFbValueViewModel viewModel, IWin32Window parent);
        /// <summary>
        /// Only the numeric array overload also takes the element VariableType.
        /// </summary>
        public bool? ShowView(NumericArrayFbValueViewModel viewModel, VariableType elementType, IWin32Window parent);
    }
}
