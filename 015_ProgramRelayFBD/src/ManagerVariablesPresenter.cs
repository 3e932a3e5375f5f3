/*
 * Shows one of several variable table pages as the manager's content and keeps a single filter
 * text applied to whichever page is current. The page is chosen by InitializeCurrentPage, which
 * looks for the page holding the starting variable. Until a page is chosen, CurrentPage returns a
 * lazily created placeholder. The filter is pushed to the current page when FilterText changes and
 * again whenever CurrentPage switches. Messages are shown over the form that holds the current
 * page. Dispose closes both extension panels and releases only the placeholder.
 */
using MVP;
using Jalmenex.ExternalInterfaces;
using Jalmenex.General;
using Jalmenex.MessageBox;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.VariableTable;
using ProgramRelayFBD.ApplicationLayer.ProjectSession;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable;
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable;
using ProgramRelayFBD.PresentationLayer;
using ProgramRelayFBD.Properties;
using ProgramRelayFBD.Views;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Реализация модели представления для менеджера переменных в FBD редакторе.
    /// </summary>
    public sealed class ManagerVariablesPresenter : BaseViewModel, IShowingMessage, IDisposable
    {
        /// <summary>
        /// Private copy of the pages in the order given; that order matters because the first page
        /// is the fallback in FindPageByVariableInfo and InitializeCurrentPage.
        /// </summary>
        private readonly IList<IVariablesTablePage> _tableVariablePages;
        /// <summary>
        /// Variable the manager was opened for; null or EmptyVariableInfo.Instance means no
        /// particular variable, so the first page is picked.
        /// </summary>
        private readonly BaseVariableInfo _currentVariableInfo;
        private readonly string _textNullablePage;
        /// <summary>
        /// Created only on the first CurrentPage read with no current page, then reused; it is
        /// owned here and disposed in Dispose.
        /// </summary>
        private Control _nullablePage;
        private IVariablesTablePage _currentPage;
        private bool _disposed;
        /// <summary>
        /// True only when the last text set through FilterText is not null, empty or whitespace.
        /// </summary>
        private bool _canClearFilter;
        private string _filterText;
        private readonly NetworkVariableExtensionPanelPresenter _networkVariableExtensionPanelPresenter;

        /// <summary>
        /// Подсказка фильтра отображена.
        /// </summary>
        public bool FilterVisible => _currentPage is IFilterableView;

        /// <summary>
        /// Выбранный декоратор переменной.
        /// </summary>
        public VariableInfoBaseDecorator SelectedVariableDecorator { get; set; }

        /// <summary>
        /// Фильтр дочерних узлов.
        /// </summary>
        public string FilterText
        {
            get { return _filterText; }
            set
            {
                // Setting the same text again, such as "abc" twice, raises no notifications and
                // does not re-filter.
                if (string.Equals(_filterText, value, StringComparison.CurrentCulture))
                    return;

                // Whitespace such as "  " is still stored and sent to the page, but it does not
                // enable clearing.
                _canClearFilter = !string.IsNullOrWhiteSpace(value);
                _filterText = value;
                // Only the current page is filtered here; other pages receive the text when they
                // become current through the CurrentPage setter.
                UpdateFilter(_currentPage as IFilterableView);

                OnPropertyChanged(nameof(FilterText));
                OnPropertyChanged(nameof(CanClearFilter));
            }
        }

        /// <summary>
        /// Возможна ли очистка фильтра.
        /// </summary>
        public bool CanClearFilter => _canClearFilter;

        /// <summary>
        /// Находится ли сейчас в режиме редактирования переменная.
        /// </summary>
        public bool IsVariableInEditMode
        {
            get
            {
                try
                {
                    // A missing grid or any exception while reading the grid counts as not
                    // editing.
                    return _currentPage.GetDataGrid()?.IsCurrentCellInEditMode ?? false;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Does not select a page; InitializeCurrentPage must run to pick one, otherwise
        /// CurrentPage shows the placeholder.
        /// </summary>
        internal ManagerVariablesPresenter(IEnumerable<IVariablesTablePage> tableVariablesPages,
            BaseVariableInfo currentVariableInfo, string textNullablePage)
        {
            _textNullablePage = textNullablePage;
            _tableVariablePages = new List<IVariablesTablePage>(tableVariablesPages);
            _currentVariableInfo = currentVariableInfo;
        }

        internal ManagerVariablesPresenter(IEnumerable<IVariablesTablePage> tableVariablesPages,
            BaseVariableInfo currentVariableInfo, string textNullablePage,
            IMappingParameterRepository mappingParameterRepository, IVariableManager variableManager,
            NetworkVariableExtensionPanelPresenter networkVariableExtensionPanelPresenter,
            ArrayVariableExtensionPanelPresenter arrayVariableExtensionPanelPresenter,
            VariablesCatalogPresenter catalogPresenter, ConfigVariablesViewModel configVariablesViewModel)
            : this(tableVariablesPages, currentVariableInfo, textNullablePage)
        {
            // The mapping component is built once and stored on the panel presenter, so each
            // OpenNetworkVariableExtensionPanel call passes that same instance.
            _networkVariableExtensionPanelPresenter = networkVariableExtensionPanelPresenter;
            networkVariableExtensionPanelPresenter.ParameterComponent =
                networkVariableExtensionPanelPresenter.CreateMappingParameterComponent(mappingParameterRepository, variableManager);
        }

        /// <summary>
        /// Показывать ли панель доп функциональности сетевых переменных.
        /// </summary>
        public bool IsNetworkVariableExtensionPanelVisible { get; set; }

        /// <summary>
        /// Открывает панель доп функциональности сетевых переменных, если она показывается.
        /// </summary>
        internal void OpenNetworkVariableExtensionPanel(
            ICommand<(ManagerVariablesPresenter, NetworkVariableExtensionPanelPresenter, IMappingParameterComponent)> command)
        {
            // Does nothing when the panel is hidden, so callers need not check the flag first.
            if (IsNetworkVariableExtensionPanelVisible)
                command.Execute((this, _networkVariableExtensionPanelPresenter, _networkVariableExtensionPanelPresenter.ParameterComponent));
        }

        /// <summary>
        /// Закрывает открытую панель доп функциональности сетевой переменной.
        /// </summary>
        internal ICommand CloseNetworkVariableExtensionPanelCommand { get; set; } = ActionCommand.Empty;

        /// <summary>
        /// Закрывает открытую панель доп функциональности массива.
        /// </summary>
        internal ICommand CloseArrayVariableExtensionPanelCommand { get; set; } = ActionCommand.Empty;

        public DialogResult ShowMessage(string text, MessageBoxButtons buttons, Image image, IWin32Window owner = null,
            IHyperLinkProcessor hyperLinkProcessor = null, string footer = null)
        {
            // Messages of the table are shown over the window of the variables manager.
            return MessageBoxEx.Show(text, Brand.Current.AppTitle, buttons, image, owner ?? CurrentPage.FindForm(),
                hyperLinkProcessor, footer);
        }

        /// <summary>
        /// Uses the caller's title instead of the application title and always offers only OK.
        /// </summary>
        public void ShowNotification(string title, string message, Image image)
        {
            MessageBoxEx.Show(message, title, MessageBoxButtons.OK, image, CurrentPage.FindForm());
        }

        public void ShowErrorMessageWithDetails(Exception exception, IWin32Window owner = null)
        {
            MessageBoxEx.ShowBaseErrorWithDetails(exception, Brand.Current.AppTitle, null, owner ?? CurrentPage.FindForm(),
                JalmenexSystemImages.Exclamation);
        }

        private static IVariablesTablePage FindPageByVariableInfo(IEnumerable<IVariablesTablePage> pages,
            BaseVariableInfo variableInfo)
        {
            // With no specific variable the first page is used; an empty page list gives null
            // here.
            if (variableInfo == null || ReferenceEquals(variableInfo, EmptyVariableInfo.Instance))
                return pages.FirstOrDefault();

            // Picks the first page whose table contains the variable's UniqueId, so if pages
            // overlap the earlier page wins.
            return pages.FirstOrDefault(item => item.ContainsVariable(variableInfo.UniqueId));
        }

        internal void InitializeCurrentPage()
        {
            try
            {
                // Not finding a page is treated as an error whose message is built from the
                // variable's name and the display name of its type.
                _currentPage = FindPageByVariableInfo(_tableVariablePages, _currentVariableInfo) ??
                               throw new InvalidOperationException(
                                   string.Format(Resources.VariableNameAndVariableTypeNotFound,
                                       _currentVariableInfo.NameVariable,
                                       _currentVariableInfo.TypeVariable.ToDisplayName()));
            }
            catch (Exception)
            {
                // The first page is kept as current before rethrowing, so the view still shows a
                // table even though the caller sees the error.
                _currentPage = _tableVariablePages.FirstOrDefault();
                throw;
            }
            finally
            {
                // Runs on success and on fallback alike, so the fallback page is also asked to
                // select the starting variable.
                if (_currentVariableInfo != null)
                    _currentPage?.SetCurrentVariable(_currentVariableInfo);

                // Raised in every case, including after an error, so a bound view always picks up
                // the final page.
                OnPropertyChanged(nameof(CurrentPage));
            }
        }

        internal bool CanCloseManager()
        {
            var currentPage = _currentPage;
            // Without a page the manager may close; otherwise the page decides, for example to
            // keep pending edits.
            return currentPage == null || currentPage.OnClosing();
        }

        internal void ClearFilter()
        {
            // The backing field is set directly, so no FilterText notification is raised, and
            // every filterable page is cleared, not just the current one.
            _filterText = string.Empty;
            _canClearFilter = false;

            OnPropertyChanged(nameof(CanClearFilter));

            foreach (var page in _tableVariablePages.OfType<IFilterableView>())
            {
                page.ClearFilter();
            }
        }

        private void UpdateFilter(IFilterableView filterableView)
        {
            if (filterableView == null)
                throw new ArgumentNullException(nameof(filterableView));

            // The text is sent only when it differs from the page's filter, so switching back to
            // an already filtered page does not filter it again.
            if (string.Compare(_filterText, filterableView.Filter, StringComparison.CurrentCulture) != 0)
            {
                filterableView.SetFilter(_filterText);
            }
        }

        /// <summary>
        /// Текущая страница переменных для отображения.
        /// </summary>
        public Control CurrentPage
        {
            // Order of choice: the real page, then the cached placeholder, then a new placeholder
            // showing the given text.
            get { return (Control)_currentPage ?? _nullablePage ?? (_nullablePage = new NotSettingsView(_textNullablePage) {Dock = DockStyle.Fill}); }
            set
            {
                // Compared by reference; selecting the page that is already current is a no-op.
                if (_currentPage == value)
                    return;

                // При ошибке выбора новой вкладки оставляем старую вкладку.
                if (_currentPage == null || !_currentPage.HasErrors())
                {
                    _currentPage = (IVariablesTablePage)value;
                }

                // Runs even when the switch was refused: if page A has errors and B is chosen, A
                // stays current, A is filtered, and the notification pushes A back to the view.
                if (_currentPage is IFilterableView filterableView)
                    UpdateFilter(filterableView);

                OnPropertyChanged(nameof(CurrentPage));
            }
        }

        /// <summary>
        /// Returns the presenter's own list, not a copy, so any change to it also changes the pages
        /// used for lookup and clearing.
        /// </summary>
        internal IList<IVariablesTablePage> Pages => _tableVariablePages;

        /// <inheritdoc />
        public void Dispose()
        {
            // Calling Dispose again closes nothing and disposes nothing.
            if (_disposed)
                return;

            // Only the placeholder is disposed here; the table pages are passed in and are not
            // disposed by this presenter. The extension panels close with the manager.
            CloseNetworkVariableExtensionPanelCommand.Execute();
            CloseArrayVariableExtensionPanelCommand.Execute();
            _nullablePage?.Dispose();
            _disposed = true;
        }
    }
}
