/*
 * Base for factories that place a device's input and output blocks on a drawing document. The
 * sealed CreateInputsOutputs runs the in/out index specification over the description and then
 * calls the subclass's AddInputsOutputsToDocument, so subclasses can't skip that first step.
 * Shared helpers size the page to the view and resolve module objects for in/out descriptions.
 */
namespace ProgramRelayFBD.DomainLayer.Factories
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Nevron.Diagram;
    using Jalmenex.ExternalInterfaces;
    using Jalmenex.ExternalInterfaces.Interfaces;
    using Jalmenex.ProgrammableRelay;
    using Jalmenex.ProgrammableRelay.Helper;
    using ProgramRelayFBD.Proxies;

    internal abstract class InputOutputBaseDeviceFactory : InputsOutputsBaseFactory
    {
        protected readonly DeviceDescription _description;

        protected InputOutputBaseDeviceFactory(DeviceDescription description)
        {
            // A null description is rejected here, so subclasses can use _description without
            // checking.
            _description = description ?? throw new ArgumentNullException(nameof(description));
        }

        public sealed override void CreateInputsOutputs(NDrawingDocument document)
        {
            InOutDescriptionVariableIndexSpecification.Instance.IsSatisfied(_description);

            AddInputsOutputsToDocument(document);
        }

        protected abstract void AddInputsOutputsToDocument(NDrawingDocument document);

        /// <summary>
        /// The page takes the width of the view, so the inputs along the left edge and the outputs
        /// along the right edge are both visible; the height only grows.
        /// </summary>
        protected static void FitDocumentBoundsToView(NDrawingDocument document, DrawingView view)
        {
            var size = view.Viewport.Bounds;
            // Example: an 800×600 viewport on a 500×1000 page gives width 800 and keeps height
            // 1000; a zero-width viewport leaves the width as it is.
            if (size.Width > 0)
                document.Width = size.Width;
            if (size.Height > document.Height)
                document.Height = size.Height;
        }

        protected static IEnumerable<IInputOutputModule> GetModules(IEnumerable<InOutDescription> descriptions, DynamicInOutProxy dynamicInOutProxy, IModuleHost host)
        {
            // Select is lazy, so GetModule runs again for each item every time the result is
            // enumerated.
            return descriptions.Select(item => dynamicInOutProxy.GetModule(item.ModuleName, item.Company, host));
        }
    }
}
