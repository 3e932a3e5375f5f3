/*
 * Base class for factories that build the control hosting a drawing document. Subclasses implement
 * Create. They use CreateGeneratorFacade to wrap a device description in a GeneratorFacade, and
 * CreateView to get a docked, already initialized DrawingView.
 */
using System.Windows.Forms;

using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.Dom;

using Jalmenex.ExternalInterfaces;
using Jalmenex.General;
using Jalmenex.General.Interfaces;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Helper;
using Jalmenex.ProgrammableRelayGeneral.Interfaces;

using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.Simulation;

namespace ProgramRelayFBD
{
    internal abstract class BaseContainerFactory
    {
        internal abstract Control Create(DrawingDocument doc, FormPresenter presenter,
            DebuggingSettingsViewModel simulatorSettings);
        
        protected IGeneratorFacade CreateGeneratorFacade(DeviceDescription deviceDescription)
        {
            return new GeneratorFacade(deviceDescription);
        }

        /// <summary>
        /// Builds a view that fills its parent. The VisualyUpdateElementsService is added before
        /// Initialize() is called, so the view already holds it when it initializes. Callers add
        /// their own services after this method returns.
        /// </summary>
        protected static DrawingView CreateView(string name, IFormView mainForm,
            DrawingDocument document, ILibraryFactory libraryFactory)
        {
            var view = new DrawingView(mainForm, document, libraryFactory)
            {
                Name = name,
                Dock = DockStyle.Fill
            };
            var drawingSimulationService = new VisualyUpdateElementsService();
            view.ServiceManager.AddService(drawingSimulationService);
            view.Initialize();
            return view;
        }
    }
}
