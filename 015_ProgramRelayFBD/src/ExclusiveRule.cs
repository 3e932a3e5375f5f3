/*
 * Checks elements that implement IExclusiveElement against two device descriptions from the main
 * form: the current one and the connected one. A mismatch with the current device always stops
 * compilation with a CompilerException. A mismatch with the connected device only warns, unless a
 * program is being written, in which case it also throws. Warnings are posted through the
 * synchronization context captured at construction.
 */
using System.Threading;
using System.Windows.Forms;
using Nevron.Dom;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ExclusiveElements;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD
{
    internal sealed class ExclusiveRule : AnalysisBaseRule
    {
        private readonly IFormView _mainForm;
        /// <summary>
        /// Context of the thread that built the rule, so warning messages run there even when the
        /// rule executes on another thread.
        /// </summary>
        private readonly SynchronizationContext _syncContext;

        public ExclusiveRule(IFormView mainForm, AnalysisBaseRule nextRule = null) : base(nextRule)
        {
            _mainForm = mainForm;
            _syncContext = SynchronizationContext.Current;
        }

        internal override void ExecuteRule(Element element)
        {
            // Elements that do not implement the interface pass through without any check.
            var excEl = element as IExclusiveElement;
            if (excEl != null)
            {
                string error;
                // проверка для текущего устройства
                var isCompatibleCurrentDevice = excEl.CheckCompatibility(_mainForm.CurrentDeviceDescription, out error);
                // Если блок не совместим с устройством - по этой фразе мы его убиваем
                if (!isCompatibleCurrentDevice)
                {
                    // The warning is shown only when there is error text, but the exception below
                    // is thrown either way.
                    if (!string.IsNullOrEmpty(error))
                        _syncContext.Post(_ =>
                        {
                            _mainForm.MessageTool.ShowWarningMessageOnce(
                                string.Format("<b>{0}</b> - {1}", Brand.Current.AppTitle, Resources.String415), error,
                                element);
                        }, null);
                    throw new CompilerException(Resources.String321, new Element[] { element });
                }
                // проверка для уже прошитого устройства
                var isCompatibleConnectedDevice = excEl.CheckCompatibility(_mainForm.ConnectedDescription, out error);
                // When no program is being written, a mismatch with the connected device only
                // warns and lets analysis go on.
                if (!isCompatibleConnectedDevice && !MemoryPool.IsWritingProgram)
                {
                    if (!string.IsNullOrEmpty(error))
                        _syncContext.Post(_ =>
                        {
                            _mainForm.MessageTool.ShowWarningMessageOnce(
                                string.Format("<b>{0}</b> - {1}", Brand.Current.AppTitle, Resources.String415), error,
                                element);
                        }, null);
                    return;
                }
                // Reached only while a program is being written, so the mismatch blocks writing.
                if (!isCompatibleConnectedDevice)
                    throw new CompilerException(Resources.String36, new Element[] { element });
            }
        }
    }
}
