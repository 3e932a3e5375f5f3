/*
 * Drives the main window's status-bar progress panels that show resource usage (functional blocks,
 * variables, stack, retain, RAM, ROM and visualization memory) as percentages. Each public Update
 * method forwards to UpdatePanelValueWithVisibility with its panel type, visibility flag and
 * resource strings. Panels come from IFormView, and the matching status-panel command is found
 * through its StatusPanelState tag. A panel whose flag is set in StateStatusPanels keeps its
 * visibility, while the others are shown automatically at 80% of their maximum or more and hidden
 * below that. InitializeIndicators passes this presenter to the service that sets up indicators
 * from a device description.
 */
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.Properties;
using System.Windows.Forms;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    public sealed class StatusPanelIndicatorsPresenter : IStatusPanelIndicatorsPresenter
    {
        private readonly IInitializeIndicatorsService _initializeIndicatorsService;
        private readonly IFormView _mainView;

        public StatusPanelIndicatorsPresenter(IInitializeIndicatorsService initializeIndicatorsService, IFormView mainView)
        {
            _initializeIndicatorsService = initializeIndicatorsService ?? throw new ArgumentNullException(nameof(initializeIndicatorsService));
            _mainView = mainView ?? throw new ArgumentNullException(nameof(mainView));
        }

        public void SetMaxValueProgress(TypeStatusPanel statusPanelType, int max)
        {
            // Throws when the view has no panel of this type.
            var statusBarPanel = _mainView.GetStatusPanel(statusPanelType) ?? throw new InvalidOperationException();
            if (statusBarPanel.Properties.Minimum != 0)
            {
                statusBarPanel.Properties.Minimum = 0;
            }

            // The maximum is clamped to at least 1, so the percentage division in
            // UpdatePanelValueWithVisibility cannot divide by zero. For example, a max of 0
            // becomes 1.
            var maximum = Math.Max(1, max);
            // An unchanged maximum leaves the value and tooltip untouched.
            if (statusBarPanel.Properties.Maximum == maximum)
            {
                return;
            }

            statusBarPanel.Properties.Maximum = maximum;
            // Setting Value to -1 makes the equality check in UpdatePanelValueWithVisibility miss
            // any non-negative value, so the next update recomputes the text against the new
            // maximum.
            statusBarPanel.Value = -1;
            UpdateTooltipProgress(statusBarPanel, statusBarPanel.Properties.Value, Resources.String6);
        }

        /// <summary>
        /// Hiding is unconditional, but showing happens only when the panel's flag is set in
        /// StateStatusPanels. Either way the panel's command is enabled or disabled to match
        /// isVisible.
        /// </summary>
        public void ChangeStatusPanelVisibility(TypeStatusPanel statusPanelType, VisibledStatusPanel visibilityStatus, bool isVisible)
        {
            var statusBarPanel = _mainView.GetStatusPanel(statusPanelType) ?? throw new InvalidOperationException();
            if (!isVisible)
            {
                _mainView.HideStatusPanel(statusBarPanel);
            }
            else if ((_mainView.StateStatusPanels & visibilityStatus) != 0)
            {
                _mainView.ShowStatusPanel(statusBarPanel);
            }

            ChangeIndicatorCommandEnabled(isVisible, statusBarPanel);
        }

        public void UpdateFunctionalBlockCount(int value)
        {
            UpdatePanelValueWithVisibility(
                value, TypeStatusPanel.FunctionalBlock, VisibledStatusPanel.FunctionalBlock, Resources.String234, Resources.String6);
        }

        public void UpdateVariableCount(int value)
        {
            UpdatePanelValueWithVisibility(
                value, TypeStatusPanel.Variable, VisibledStatusPanel.Variable, Resources.String233, Resources.String6);
        }

        public void UpdateStackValueUsed(int value)
        {
            UpdatePanelValueWithVisibility(
                value, TypeStatusPanel.Stack, VisibledStatusPanel.Stack, Resources.String230, Resources.String6);
        }

        public void UpdateRetainValueUsed(int value)
        {
            UpdatePanelValueWithVisibility(
                value, TypeStatusPanel.Retain, VisibledStatusPanel.Retain, Resources.String291, Resources.String6);
        }

        public void UpdateRamValueUsed(int value)
        {
            UpdatePanelValueWithVisibility(value, TypeStatusPanel.Ram, VisibledStatusPanel.Ram, Resources.String7, Resources.String6);
        }

        public void UpdateRomValueUsed(int value)
        {
            UpdatePanelValueWithVisibility(value, TypeStatusPanel.Rom, VisibledStatusPanel.Rom, Resources.String5, Resources.String6);
        }

        public void UpdateSystemRetainValueUsed(int value)
        {
            UpdatePanelValueWithVisibility(
                value,
                TypeStatusPanel.SystemRetain,
                VisibledStatusPanel.SystemRetain,
                Resources.SystemRetainPanelText,
                Resources.String6);
        }

        public void UpdateSystemRamValueUsage(int value)
        {
            UpdatePanelValueWithVisibility(
                value,
                TypeStatusPanel.SystemRam,
                VisibledStatusPanel.SystemRam,
                Resources.SystemRamPanelText,
                Resources.SystemRamToolTipMessage);
        }

        public void UpdateVisualizationRamValueUsage(int value)
        {
            UpdatePanelValueWithVisibility(
                value,
                TypeStatusPanel.VisualizationRam,
                VisibledStatusPanel.VisualizationRam,
                Resources.VisualizationRamPanelText,
                Resources.VisualizationRamToolTipMessage);
        }

        public void UpdateVisualizationRomValueUsage(int value)
        {
            UpdatePanelValueWithVisibility(
                value,
                TypeStatusPanel.VisualizationRom,
                VisibledStatusPanel.VisualizationRom,
                Resources.VisualizationRomPanelText,
                Resources.VisualizationRomToolTipMessage);
        }

        public void UpdateVisualizationResourcesRomUsage(int value)
        {
            UpdatePanelValueWithVisibility(
                value,
                TypeStatusPanel.VisualizationResourcesRom,
                VisibledStatusPanel.VisualizationResourcesRom,
                Resources.VisualizationResourcesRomPanelText,
                Resources.VisualizationResourcesRomToolTipMessage);
        }

        /// <summary>
        /// Shared update path for every indicator. It sets the value, percent text and tooltip,
        /// then marks the panel as hideable or not and shows or hides it by the 80% rule.
        /// </summary>
        private void UpdatePanelValueWithVisibility(
            int value,
            TypeStatusPanel panelType,
            VisibledStatusPanel visibilityPanelStatus,
            string panelText,
            string toolTipText)
        {
            var panel = _mainView.GetStatusPanel(panelType) ?? throw new InvalidOperationException();

            bool IsPanelAlwaysVisible()
            {
                return (_mainView.StateStatusPanels & visibilityPanelStatus) != 0;
            }

            bool ShouldDisplayPanelByValueExceeding()
            {
                // Integer percentage of the maximum. For example, value 45 with Maximum 50 gives
                // 4500/50 = 90, so the panel is displayed. Value 39 gives 78, so it is not.
                return value * 100 / panel.Properties.Maximum >= 80;
            }

            // An unchanged value is skipped only once the text is set, so the first update after
            // setup still writes the text even if the value matches.
            if (panel.Value == value && !string.IsNullOrWhiteSpace(panel.Properties.Text))
            {
                return;
            }

            panel.Value = value;

            // The text shown is the panel name followed by the percent the panel computes from
            // value and maximum.
            panel.Properties.Text = string.Format(panelText + ": {0}%", panel.Percent);

            UpdateTooltipProgress(panel, value, toolTipText);

            var shouldBeVisible = ShouldDisplayPanelByValueExceeding();
            var statusPanel = GetStatusPanel(panelType);
            if (statusPanel != null)
            {
                // While usage is at or above 80%, the panel's StatusPanelState is marked as not
                // hideable.
                statusPanel.CanHide = !shouldBeVisible;
            }

            // A panel the user has flagged in StateStatusPanels is not auto-shown or auto-hidden.
            if (IsPanelAlwaysVisible())
            {
                return;
            }

            if (shouldBeVisible)
            {
                _mainView.ShowStatusPanel(panel);
            }
            else
            {
                _mainView.HideStatusPanel(panel);
            }
        }

        public void InitializeIndicators(DeviceDescription deviceDescription)
        {
            _initializeIndicatorsService.InitializeByDeviceDescription(deviceDescription, this);
        }

        /// <summary>
        /// baseString is a format string where {0} receives the value and {1} the panel's maximum.
        /// </summary>
        private static void UpdateTooltipProgress(
            Nevron.UI.WinForm.Controls.NProgressBar progress,
            int value,
            string baseString)
        {
            progress.TooltipInfo.ContentText = string.Format(
                baseString, value, progress.Properties.Maximum);
        }

        /// <summary>
        /// Finds the status-panel command whose StatusPanelState tag points at this control. If
        /// there is none, nothing changes.
        /// </summary>
        private void ChangeIndicatorCommandEnabled(bool enabled, Control statusBarPanel)
        {
            var indicatorCommand = Array.Find(_mainView.CommandsStatusPanel, item =>
            {
                var tag = item.Properties.Tag as StatusPanelState;
                return tag != null && tag.Panel == statusBarPanel;
            });
            if (indicatorCommand != null)
            {
                indicatorCommand.Enabled = enabled;
            }
        }

        /// <summary>
        /// Returns null when no command carries a StatusPanelState of the requested type.
        /// </summary>
        private StatusPanelState? GetStatusPanel(TypeStatusPanel panelType)
        {
            return _mainView.CommandsStatusPanel
                .Select(command => command.Properties.Tag)
                .OfType<StatusPanelState>()
                .FirstOrDefault(panel => panel.TypePanel == panelType);
        }
    }
}
