/*
 * Gives the visualization module access to the host form presenter: document tabs, the property
 * grid, tooltips, variable lookup, command processors and adding pasted variables to the project.
 * The constructor builds three pieces from the device description: an ordered list of paste
 * validators, an equality comparer for network variables, and an ordered chain of variable
 * adapters. AddVariable uses them in a fixed order. It first runs every validator, then reuses an
 * equal variable already in the project, and otherwise adapts the candidate and adds it. Most
 * other members forward to the presenter, its view, the dock manager or the global Program
 * objects.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Forms;
using Nevron.Diagram.WinForm;
using Nevron.UI.WinForm.Controls;
using Nevron.UI.WinForm.Docking;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;
using Jalmenex.General.Interfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.Managers;
using ProgramRelayFBD.DomainLayer.Services.PasteToDiagram;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.InfrastructureLayer.AntiCorruption;
using ProgramRelayFBD.InfrastructureLayer.ContainersVer2.Adapters;
using ProgramRelayFBD.Models;
using ProgramRelayFBD.Presenters;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.AntiCorruptionLayer
{
    /// <summary>
    /// Реализация интерфейса взаимодействия дочернего приложения с внешним миром
    /// </summary>
    internal sealed class VisualizationHostAdapter : BaseHostAdapter, IHostContract
    {
        /// <summary>
        /// Checked in list order by AddVariable. A candidate variable is accepted only if every
        /// validator returns true.
        /// </summary>
        private readonly IEnumerable<CanSupportVariableValidator> _variablesValidators;
        /// <summary>
        /// Applied in list order by AdaptVariable. Each adapter receives the output of the previous
        /// one.
        /// </summary>
        private readonly IEnumerable<VariableToProjectAdapter> _variableAdapters;
        /// <summary>
        /// Finds a variable already in the project that counts as equal to a pasted one, so that no
        /// duplicate is added.
        /// </summary>
        private readonly PasteVariableComparer _addVariableComparer;

        /// <summary>
        /// Создает экземпляр класса ModuleHostAdapter
        /// </summary>
        /// <param name="host">Хост приложения</param>
        public VisualizationHostAdapter(FormPresenter host)
            : base(host)
        {
            // The float and retain checks below are decided once from this description. validator3
            // also keeps this same object, while the slot validator reads _host each time it runs.
            var deviceDescription = _host.GetDeviceDescription();
            var validators = new List<CanSupportVariableValidator>();
            // Float variables are rejected only when the device cannot handle float values.
            if (!deviceDescription.CanFloat)
                validators.Add(new CanSupportVariableValidator(PasteValidationFunctions.DisallowFloat, Resources.PasteFloatNotSupported));


            // Retain variables are rejected when the architecture is missing or has no storage of
            // type Retain. The null test runs first so that Any is never called on a null
            // architecture.
            if (deviceDescription.Architecture == null
                || !deviceDescription.Architecture.StorageDescriptions.Any(item => item.StorageType == StorageType.Retain))
                validators.Add(new CanSupportVariableValidator(PasteValidationFunctions.DisallowRetain, Resources.PasteRetainNotSupported));
            // Added for every device, so remote network variables can never be pasted.
            validators.Add(new CanSupportVariableValidator(PasteValidationFunctions.DisallowRemoteNetworkVariables,
                Resources.PasteErrorCannotCreateNewMasterVariables));
            // The message placeholder is filled with an empty string because the message is built
            // here, before any slot is known.
            var validator2 = new CanSupportVariableValidator(info => PasteValidationFunctions.DisallowNetworkVariablesOnDifferentSlot(info, _host),
                string.Format(Resources.PasteErrorSameSlotSlaveRequired, ""));
            validators.Add(validator2);
            var validator3 = new CanSupportVariableValidator(info => PasteValidationFunctions.DisallowServiceVariablesIfNotSupportedInNewDocument(info, deviceDescription),
                string.Format(Resources.PasteServiceVariablesNotSupported, ""));
            validators.Add(validator3);
            _variablesValidators = validators;

            // NetworkVariablesEqualityRule is the only rule, so the comparer matches variables
            // only as that rule defines.
            List<IVariablesEqualityRule> varsEqualityRules = new List<IVariablesEqualityRule>
                                                                 {
                                                                     new NetworkVariablesEqualityRule(),
                                                                 };
            _addVariableComparer = new PasteVariableComparer(varsEqualityRules);


            // Order matters: the clone adapter runs before NetworkVariableAdapter, which then
            // works on the clone's output.
            List<VariableToProjectAdapter> variablesAdapters = new List<VariableToProjectAdapter>
                                                                   {
                                                                       new CloneVariableOnSameIdAndDifferentType(),
                                                                       new NetworkVariableAdapter(_host),
                                                                   };
            _variableAdapters = variablesAdapters;
        }

        public IVariableDescriptor EmptyVariableDescriptor
        {
            // The same shared empty descriptor that GetVariableDescriptor returns when a lookup
            // finds nothing.
            get { return EmptyVariableInfo.Instance; }
        }
        /// <summary>
        /// Возвращает менеджер комманд приложения
        /// </summary>
        /// <returns>менеджер комманд приложения</returns>
        public CommandManager GetCommandManager()
        {
            return Program.CommandsManager;
        }
        #region IHostContract
        /// <summary>
        /// Выделяет controlObject на колексии "Свойства" главного окна программы 
        /// </summary>
        /// <param name="selectableElement">объект, для которого необходимо вывести свойства</param>
        public void OnItemSelected(ISelectableElement selectableElement)
        {
            // A null selection is replaced by the empty element, so the property view receives an
            // object to show instead of null.
            SelectPropertyElement(selectableElement ?? EmptySelectableElement.Instance);
        }
        /// <summary>
        /// Возвращает оригинальные данные об устройстве из внешнего источника
        /// </summary>
        /// <returns></returns>
        public ISourceData GetSourceData()
        {
            return Brand.Current.GetTargetsSource();
        }

        public IVariableSource GetVariableSource()
        {
            // Throws InvalidOperationException when no project document is open, and
            // CreateLogicCommandProcessor and CreateVariableSurrogateSelector inherit that
            // failure.
            DrawingDocument projectDocument = _host.View.GetProjectDocument();
            if (projectDocument == null)
                throw new System.InvalidOperationException();
            return projectDocument.GetVariablesSource();
        }

        /// <summary>
        /// Посмтроить библиотеку контролов
        /// </summary>
        /// <param name="panel">Панель наименований и библиотека</param>
        public void ReinitializeLibrary(IViewPanel panel)
        {
            _host.View.LibraryPresenter.ReinitializeLibrary(panel);
        }

        /// <summary>
        /// Оповещает о том, что у проекта  появились изменения
        /// и его необходимо сохранить перед компиляцией программы
        /// </summary>
        public void SetModifiedProject()
        {
            _host.SetModifiedProject();
        }

        /// <summary>
        /// Получение объекта создающего события об изменении схемы
        /// </summary>
        public IModifiedEventHandler GetModifiedEventHandler()
        {
            return _host.View;
        }

        /// <summary>
        /// Обновляет заголовок документа
        /// </summary>
        public void UpdateTitleDocument(IDocument doc)
        {
            _host.UpdateTitleDocument(doc);
        }

        /// <summary>
        /// Обновляет имя вкладки в макете
        /// </summary>
        /// <param name="name">Новое имя</param>
        /// <param name="documentTab"></param>
        public void OnNameScreenChanged(string name, NUIDocument documentTab)
        {
            // The property grid title is updated even when there is no tab. The tab text changes
            // only if the tab, its IViewPanel client and the main view are all present.
            Program.MainForm.propertyGrid.Text = string.Format(Jalmenex.ExternalInterfaces.Properties.Resources.String5, name);
            if (documentTab == null) return;
            IViewPanel control = documentTab.Client as IViewPanel;
            if (control == null) return;
            // A direct cast: a main view of another type throws InvalidCastException here, while a
            // null view only ends the method.
            IVisualizationItemView view = (IVisualizationItemView)control.GetMainView();
            if (view == null) return;
            documentTab.Text = view.Document.Title;
        }

        /// <summary>
        /// Получает дискриптор переменной
        /// </summary>
        /// <param name="idVariableDescriptor">Идентификатор переменной</param>
        /// <returns></returns>
        public IVariableDescriptor GetVariableDescriptor(System.Guid idVariableDescriptor)
        {
            // Only the first scheme document is searched, and First throws
            // InvalidOperationException if there are none. A null result becomes the empty
            // descriptor.
            IVariableDescriptor info = _host.GetSchemeDocuments().First().GetVariableDescriptor(idVariableDescriptor);
            if (info == null) return EmptyVariableInfo.Instance;

            return info;
        }

        /// <summary>
        /// Удаляет текущий документ из менеджера документов
        /// </summary>
        public void RemoveContainer(NUIDocument tab)
        {
            _host.View.DockManager.DocumentManager.RemoveDocument(tab);
        }
        /// <summary>
        /// Делает активную вкладку
        /// </summary>
        public void ActivateContainer(NUIDocument tab)
        {
            _host.View.DockManager.DocumentManager.ActiveDocument = tab;
        }
        /// <summary>
        /// Отмечает необходимость обновления пользовательской программы
        /// </summary>
        public void UpdateUserProgram()
        {
            _host.View.SetNeedUpdateProgram();
        }
        /// <summary>
        /// Добавляет новый контейнер с вкладкой к менеджеру документов
        /// </summary>
        public void AddContainer(Control container, string title)
        {
            // A null container is rejected before painting is suspended, so no suspend is left
            // without its resume.
            if (container == null)
                throw new System.ArgumentNullException("container");
            NDockManager dockManager = _host.View.DockManager;
            try
            {
                // Painting is paused while the tab is built and added. The finally block resumes
                // it even if AddDocument throws.
                dockManager.SuspendPainting();
                NUIDocument tab = new NUIDocument(title);
                CommandCollection commandCollection = new CommandCollection(false);
                // When the container is disposed, the command collection is removed from the
                // global command manager, which ties its lifetime to the tab's content.
                DisposedComponent.Register(container, () => Program.CommandsManager.RemoveCollection(commandCollection));
                tab.Client = container;
                dockManager.DocumentManager.AddDocument(tab);
            }
            finally { dockManager.ResumePainting(true); }

        }
        /// <summary>
        /// Возвращает список вкладок
        /// </summary>
        public IEnumerable<NUIDocument> GetDocumentTabs()
        {
            return _host.View.DockManager.DocumentManager.Documents;
        }

        /// <summary>
        /// Скрывает и показывает сетку графических объектов
        /// </summary>
        public void OnGridEnabled(object drawingView)
        {
            var view = drawingView as NDrawingView;
            // Any object other than an NDrawingView is ignored. Otherwise the grid's visibility is
            // toggled by passing the inverse of its current Visible value.
            if (view != null) DrawingView.ChangeGridView(view.Grid.Visible == false, view);
        }

        /// <summary>
        /// Выделяет объект на коллекции "Свойства" главного окна программы 
        /// </summary>
        /// <param name="selectableElement">объект, для которого необходимо вывести свойства</param>
        public void SelectPropertyElement(ISelectableElement selectableElement)
        {
            _host.View.SelectElement(selectableElement);
        }

        /// <summary>
        /// Размещение информвции в подсказке
        /// </summary>
        /// <param name="view">Обласит где будет выводится сообщения</param>
        /// <param name="title">Заголовок подсказки</param>
        /// <param name="content">Текст подсказки</param>
        public void SetTooltipElement(NDrawingView view, string title = null, string content = null)
        {
            _host.View.SetControlTooltip(view, title, content);
        }

        /// <summary>
        /// Добавляет переменную к проекту, если эта переменная подходит всем условиям в проекте. Возвращает добавленную переменную.
        /// </summary>
        public IVariableDescriptor AddVariable(IVariableDescriptor variable)
        {
            // Only BaseVariableInfo instances can pass through validation and adaptation. Any
            // other descriptor type throws ArgumentException.
            BaseVariableInfo variableInfo = variable as BaseVariableInfo;

            //теоретически невозможно
            if (variableInfo == null)
                throw new System.ArgumentException();

            // Collects the messages the validators write. They become the text of the exception
            // when validation fails.
            List<string> log = new List<string>();
            //если хоть одно правило не сработало, переменную добавлять нельзя
            bool allValidateResult = _variablesValidators.All(v => v.Validate(variableInfo, log));
            if (!allValidateResult)
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                foreach (var s in log)
                    sb.AppendLine(s);
                // Each logged message goes on its own line in the exception message shown to the
                // caller.
                throw new System.ArgumentException(sb.ToString());
            }

            DrawingDocument projectDocument = _host.View.GetProjectDocument();
            if (projectDocument == null)
                throw new System.InvalidOperationException();
            VariableInfoManager variablesManager = projectDocument.ManagerInfoVariables;

            // The existing variables are read once and used both for the equality search and for
            // adaptation.
            IEnumerable<BaseVariableInfo> currentVariables = variablesManager.GetVariables(null);
            BaseVariableInfo equalVariableFromProject =
                currentVariables.FirstOrDefault(v => _addVariableComparer.Equals(v, variableInfo));
            // When an equal variable already exists, the project's own instance is returned and
            // nothing is added, so repeated pastes reuse one variable.
            if (equalVariableFromProject != null)
                return equalVariableFromProject;

            // The added variable may be a different object from the argument, so callers must use
            // the returned descriptor.
            BaseVariableInfo variableToPaste = AdaptVariable(variableInfo, currentVariables, projectDocument.UniqueId);
            variablesManager.Add(variableToPaste);
            return variableToPaste;
        }

        public void ShowWarningToUser(string message)
        {
            // Shown as a popup with the application title and the exclamation image, not as a
            // modal dialog.
            _host.View.PopupNotifyService
                .ShowMessage(new MessageItem(Brand.Current.AppTitle, message, null), true, JalmenexSystemImages.Exclamation);
        }
        #endregion IHostContract


        private BaseVariableInfo AdaptVariable(BaseVariableInfo info, IEnumerable<BaseVariableInfo> currentVariables, System.Guid ownerId)
        {
            // Materialized once so every adapter sees the same snapshot and the source is not
            // enumerated again.
            var variables = currentVariables.ToList();
            BaseVariableInfo variableToPaste = info;
            // For example, info goes into CloneVariableOnSameIdAndDifferentType, that result goes
            // into NetworkVariableAdapter, and the last result is what gets added.
            foreach (var variableAdapter in _variableAdapters)
                variableToPaste = variableAdapter.AdaptVariable(variableToPaste, variables);

            // The owner is set after every adapter has run, so it always ends up as the project
            // document's UniqueId whatever the adapters returned.
            variableToPaste.OwnerUniqueId = ownerId;
            return variableToPaste;
        }

        public NLibraryBrowser LibraryBrowser
        {
            get { return _host.View.LibraryPresenter.LibraryBrowser; }
        }

        public string DevicePackageLocation
        {
            get { return JalmenexLogicFolderPath.JalmenexLogicBinDevicePath; }
        }

        public CommandProcessor.BaseCommandProcessor CreateLogicCommandProcessor()
        {
            // GetVariableSource is called here, so this throws InvalidOperationException when no
            // project document is open.
            return new LogicInputCommandProcessor(new ExternalVisualizationHost(_host, _host.CreateVariablePageFactoryByProject(), GetVariableSource()), _host);
        }

        public CommandProcessor.IEventHandler GetVariableEventHandler()
        {
            // Uses the variable manager of the first scheme document. First throws if there are
            // none.
            var manager = _host.GetSchemeDocuments().First().ManagerInfoVariables;
            var deviceDescription = _host.GetDeviceDescription();
            // A null description or a device family that is not ContainersVer2System both lead to
            // the InvalidOperationException below.
            var containersSystem = (deviceDescription != null ? deviceDescription.DeviceFamily : null) as Jalmenex.ProgrammableRelay.ContainersVer2.ContainersVer2System;
            if (containersSystem == null)
                throw new System.InvalidOperationException();
            return new VariableEventHandler(manager, containersSystem.VisualizationContainerName);
        }
        public System.Runtime.Serialization.ISurrogateSelector CreateVariableSurrogateSelector()
        {
            // StreamingContextStates.All makes the surrogates apply in every serialization
            // context.
            var context = new StreamingContext(StreamingContextStates.All);
            var ss = new SurrogateSelector();
            // One surrogate instance, bound to the current variable source, handles all four
            // variable types registered below.
            var surrogate = new VariableDescriptorSurrogate(this.GetVariableSource());
            ss.AddSurrogate(typeof(VariableInfo), context, surrogate);
            ss.AddSurrogate(typeof(NetworkVariableInfo), context, surrogate);
            ss.AddSurrogate(typeof(Helper.RemoteNetworkVariableInfo), context, surrogate);
            ss.AddSurrogate(typeof(ServiceVariableInfo), context, surrogate);
            return ss;
        }

        public void ShowErrorMessageWithDetails(System.Exception exception, IWin32Window owner)
        {
            _host.ShowErrorMessageWithDetails(exception, owner);
        }
    }
}
