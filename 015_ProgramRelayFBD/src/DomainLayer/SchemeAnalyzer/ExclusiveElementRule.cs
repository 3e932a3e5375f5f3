/*
 * Runs as one link in a chain of BaseRule checks and acts only on elements that implement
 * IExclusiveElement. The form supplies both device descriptions. The SynchronizationContext
 * captured when the rule is built carries any warning back to the form.
 */
using System.Threading;
using Nevron.Dom;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.DomainLayer.SchemeAnalyzer
{
    /// <summary>
    /// Проверяет каждый исключительный блок на совместимость с выбранной моделью устройства, а
    /// затем с подключенным устройством. Блок, несовместимый с выбранной моделью, останавливает
    /// компиляцию; несовместимость с подключенным устройством только показывается.
    /// </summary>
    internal sealed class ExclusiveElementRule : BaseRule
    {
        private readonly IFormView _mainForm;
        private readonly SynchronizationContext _syncContext;

        public ExclusiveElementRule(IFormView mainForm, BaseRule nextRule = null)
            : base(nextRule)
        {
            _mainForm = mainForm;
            // The context that is current at construction is kept so that ShowWarning can later
            // post the form update through it, whatever thread runs the check.
            _syncContext = SynchronizationContext.Current;
        }

        internal override void ExecuteRule(Element element)
        {
            if (element is not IExclusiveElement exclusiveElement)
            {
                return;
            }

            if (!exclusiveElement.CheckCompatibility(_mainForm.CurrentDeviceDescription, out string error))
            {
                // The warning is posted before the throw, so the message still reaches the form
                // while the exception stops compilation.
                ShowWarning(error, element);
                throw new CompilerException(Resources.String321, element);
            }

            // The same error variable is reused. A failure here only warns, and compilation goes
            // on.
            if (!exclusiveElement.CheckCompatibility(_mainForm.ConnectedDescription, out error))
            {
                ShowWarning(error, element);
            }
        }

        private void ShowWarning(string error, Element element)
        {
            // A failed check without text posts nothing.
            if (string.IsNullOrEmpty(error))
            {
                return;
            }

            _syncContext.Post(_ => _mainForm.SetExclamationMessage(error, new INNode[] { element }), null);
        }
    }
}
