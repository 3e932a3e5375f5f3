using System;
using System.Windows.Forms;
using Nevron.Diagram.WinForm;
using Nevron.UI.WinForm.Controls;
using Jalmenex.General.Interfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;

namespace ProgramRelayFBD
{
    /// <summary>
    /// The main window as its presenters, states and services see it: the documents, the status
    /// bar with its indicator panels, the toolbars and the device that the project is for and the
    /// one that is connected.
    /// </summary>
    public interface IFormView : ISerializationView, IStatusBarOwner, IDockManagerContainer, IObjectPropertyView, IUpdateUserProgramService, Jalmenex.ExternalInterfaces.IModifiedEventHandler
    {
        event EventHandler CalibratingDevice;

        /// <summary>
        /// Settings of the connection to the device of the project.
        /// </summary>
        Device Device { get; }

        DeviceDescription CurrentDeviceDescription { get; }

        DeviceDescription ConnectedDescription { get; }

        ApplicationLayer.SerializationPresenter SerializationPresenter { get; }

        IInitializeElementService InitializeElementService { get; }

        NCommand[] CommandsStatusPanel { get; }

        VisibledStatusPanel StateStatusPanels { get; }

        IDocumentContainer GetActiveView();

        IDateTimeProvider GetSimulatorDateTimeProvider();

        NDockingToolbar GetToolbarByName(string name);

        ProgressBarColor GetStatusPanel(TypeStatusPanel panelType);

        void ShowStatusPanel(Control panel);

        void HideStatusPanel(Control panel);

        void SetControlTooltip(NDrawingView view, string title, string content);

        void ShowAllTabsAsUnlocked();

        void RefreshPropertiesPanel();

        /// <summary>
        /// The simulation menu is off while the simulation runs.
        /// </summary>
        void DisableSimulateModeMenu();

        /// <summary>
        /// Forgets the connected device, so that the next connection reads its description again.
        /// </summary>
        void ResetConnectedDescription();
    }
}
