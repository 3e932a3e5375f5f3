/*
 * Gives variable-selection hosts a shared base that forwards device description, dialogs,
 * notifications and wait cursors to a FormPresenter, and builds the variable-picking dialog on top
 * of it. A request first rejects Unknown types and picks either a filtering or a default
 * grid-behaviour factory. The private overload then takes the first scheme document and lazily
 * builds a RAM page plus one page per RS-485 device group. It shows the selection table and
 * disposes every page afterwards. The result is the chosen variable, or null when the selection is
 * cancelled.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.Helper;

namespace ProgramRelayFBD.AntiCorruptionLayer
{
    // ReSharper disable once InconsistentNaming
    /// <summary>
    /// Базовый Host класс для выбора переменных, имеющие части различные от JALMENEX.ProgramRelay 
    /// </summary>
    internal abstract class BaseHostAdapter: ISelectVariableDescriptor
    {
        #region Поля

        /// <summary>
        /// The presenter that every host and selection call is delegated to; the constructor does
        /// not check it for null.
        /// </summary>
        protected readonly FormPresenter _host;

        #endregion

        #region Constructor

        protected BaseHostAdapter(FormPresenter host)
        {
            _host = host;
        }
        #endregion

        #region IHost

        /// <summary>
        ///     Возвращает описатель устройства
        /// </summary>
        /// <returns>описатель устройства</returns>
        public DeviceDescription GetDeviceDescription()
        {
            return _host.GetDeviceDescription();
        }

        /// <summary>
        ///     Функция для отображения диалогов
        /// </summary>
        /// <param name="content">Текст сообщения</param>
        /// <param name="buttons">Кнопки</param>
        /// <param name="image">Изображения</param>
        /// <returns>Результат работы диалога</returns>
        public DialogResult ShowMessage(string content, MessageBoxButtons buttons, Image image)
        {
            return _host.ShowMessage(content, buttons, image);
        }

        /// <summary>
        /// Функция для отображения диалогов
        /// </summary>
        /// <param name="owner">Владеющий контрол</param>
        /// <param name="content">Текст сообщения</param>
        /// <param name="buttons">Кнопки</param>
        /// <param name="image">Изображения</param>
        /// <returns>Результат работы диалога</returns>
        public DialogResult ShowMessage(IWin32Window owner, string content, MessageBoxButtons buttons, Image image)
        {
            return _host.ShowMessage(owner, content, buttons, image);
        }

        public void ShowNotification(string title, string message, Image image)
        {
            _host.ShowNotification(title, message, image);
        }

        /// <summary>
        /// Создает WaitCursor
        /// </summary>
        /// <returns></returns>
        public IDisposable CreateWaitCursor()
        {
            return _host.CreateWaitCursor();
        }

        #endregion

        #region ISelectVariableDescriptor
        /// <summary>
        ///     Возвращает переменную устройства.
        /// </summary>
        /// <returns></returns>
        public IVariableDescriptor SelectVariableDescriptor(IEnumerable<VariableType> variableTypes,
            IVariableDescriptor current)
        {
            // Materialised so the sequence is enumerated once for the Unknown check and again for
            // the count and the filter factory.
            var types = variableTypes.ToList();

            // Unknown is never accepted: any occurrence throws, so a list holding Unknown together
            // with valid types fails as well.
            if (types.Any(item => item == VariableType.Unknown))
            {
                throw new InvalidOperationException();
            }

            IDataGridBehaviorFactory behaviorFactory;
            // An empty type list selects the shared default factory with no type list, while a
            // non-empty list goes to the filtering factory. For example, [] uses
            // DefaultDataGridBehaviorFactory.Instance.
            if (types.Count > 0)
            {
                IDataGridBehaviorFactory factory = new FilterDataGridBehaviorFactory(types);

                behaviorFactory = factory;
            }
            else
            {
                behaviorFactory = DefaultDataGridBehaviorFactory.Instance;
            }

            return SelectVariableDescriptor(behaviorFactory, current);
        }

        private IVariableDescriptor SelectVariableDescriptor(IDataGridBehaviorFactory behaviorFactory, IVariableDescriptor current)
        {
            // Only the first scheme document is used; First throws InvalidOperationException if
            // the presenter returns no scheme documents.
            DrawingDocument drawingDocument = _host.GetSchemeDocuments().First();

            var variablesController = new DocumentVariablesController(drawingDocument.ManagerInfoVariables,
                _host.DeviceInterfacesOptions);

            // ToList forces the lazy page iterator to run exactly once, so the same page instances
            // are shown in the dialog and later disposed.
            var pages = CreateVariablePages(drawingDocument, variablesController, behaviorFactory).ToList();

            try
            {
                VariableInfoBaseDecorator temporaryVariableInfo;
                // current is cast to BaseVariableInfo, so a descriptor of another type throws
                // InvalidCastException, while null passes through. A false result from the table
                // means nothing was chosen, and null is returned.
                if (!_host.SelectVariableFromTable(pages, (BaseVariableInfo) current, out temporaryVariableInfo, drawingDocument,
                    Properties.Resources.String419, _host.View.Window))
                {
                    return null;
                }

                return temporaryVariableInfo.InfoVariable;
            }
            finally
            {
                // Pages are disposed whether the dialog returns a choice, returns null or throws.
                foreach (var rptPage in pages)
                {
                    rptPage.Dispose();
                }
            }
        }
        [SuppressMessage("ReSharper", "LocalVariableHidesMember")]
        private IEnumerable<IVariablesTablePage> CreateVariablePages(DrawingDocument drawingDocument, DocumentVariablesController variablesController, IDataGridBehaviorFactory behaviorFactory)
        {
            // Runs only when the caller starts enumerating, because this method is an iterator;
            // the presenter calls below happen at that point, not at the call.
            VariablesPageFactory pagesFactory = _host.CreateVariablePageFactory(drawingDocument);

            // The RAM page is always yielded first, before any device-specific pages.
            yield return pagesFactory.CreateRamVariablesPage(behaviorFactory.CreateRamVariablesPageBehavior(),
                readOnly: false);

            DeviceDescription description = GetDeviceDescription();

            DataGridBaseBehavior networkBehavior = behaviorFactory.CreateNetworkVariablesPageBehavior(description.Architecture.GetNetworkDescriptions());
            DataGridBaseBehavior remoteNetworkBehavior = behaviorFactory.CreateRemoteVariablesPageBehavior();

            // Groups are sorted by slot number, so the device pages appear in slot order after the
            // RAM page.
            var rs485DeviceDescriptors = _host.SortToSlotNumber(_host.GetRs485DeviceDescriptors());

            var pages =
                rs485DeviceDescriptors.Select(
                        item =>
                        {
                            // Only the first descriptor of a group decides its page type, so every
                            // group needs at least one descriptor. Groups in any mode other than
                            // CircuitBreakerDevice get a remote network page.
                            if (item.Value[0].Mode != Jalmenex.ExternalInterfaces.Rs485Mode.CircuitBreakerDevice)
                            {

                                return pagesFactory.CreateRemoteNetworkVaraiblesPage(remoteNetworkBehavior, item.Key, item.Value,
                                    variablesController,
                                    readOnly: false);
                            }
                            // A circuit-breaker group is skipped entirely when the factory
                            // supplies no network behaviour; the Where below removes the resulting
                            // null.
                            if (networkBehavior == null)
                            {
                                return null;
                            }

                            var circutBreakerDescriptor = item.Value[0];
                            return
                                   pagesFactory.CreateNetworkVariablesPage(networkBehavior,circutBreakerDescriptor, variablesController,
                                    readOnly: false);
                        }).Where(item => item != null);

            foreach (IVariablesTablePage variablesTablePage in pages)
            {
                yield return variablesTablePage;
            }
        }
        #endregion
    }
}
