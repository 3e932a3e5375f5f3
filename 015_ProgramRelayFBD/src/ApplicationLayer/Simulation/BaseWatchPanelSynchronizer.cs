/*
 * Base for keeping the watch panel in step with the document's variable table. The constructor
 * subscribes to the variable manager's removal event and Dispose unsubscribes. A derived class
 * that overrides Dispose must therefore call the base version, or the manager keeps a reference to
 * the synchronizer through the handler.
 */
using System;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.Simulation
{
    /// <summary>
    /// Базовый класс для синхронизации таблицы с переменными и панели наблюдения.
    /// </summary>
    internal abstract class BaseWatchPanelSynchronizer : IDisposable
    {
        protected readonly IVariableManager VariableManager;
        protected readonly IWatchPanelPresenter WatchPanelPresenter;
        private readonly DrawingSimulationService _simulationService;

        protected BaseWatchPanelSynchronizer(DrawingDocument document, IWatchPanelPresenter watchPanelPresenter, DrawingSimulationService simulationService)
        {
            VariableManager = document.ManagerInfoVariables ?? throw new ArgumentException(nameof(document));
            WatchPanelPresenter = watchPanelPresenter ?? throw new ArgumentException(nameof(watchPanelPresenter));
            _simulationService = simulationService ?? throw new ArgumentException(nameof(simulationService));
            VariableManager.VariableInfoRemoved += OnVariableInfoRemovedFromVariablesTable;
        }

        public virtual void Dispose()
        {
            VariableManager.VariableInfoRemoved -= OnVariableInfoRemovedFromVariablesTable;
        }

        private void OnVariableInfoRemovedFromVariablesTable(object sender, Guid removedVariableUId)
        {
            // Runs first: while simulation is enabled it throws, so the panel entry isn't removed
            // and the exception goes back to the code that raised the removal event.
            CheckSimulationStatus();
            WatchPanelPresenter.RemoveVariableById(removedVariableUId);
        }

        /// <summary>
        /// Protected so that derived classes can apply the same rule before making their own
        /// changes.
        /// </summary>
        protected void CheckSimulationStatus()
        {
            if (_simulationService.Enabled)
            {
                throw new InvalidOperationException(Resources.DescriptorNotRemovedWhenSimulatorIsEnabled);
            }
        }
    }
}
