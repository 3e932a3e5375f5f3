/*
 * Collects store models for every macro that is shown in an open view and has unsaved changes,
 * keyed by unique id, together with all of its internal macros. GetStoreModels runs the whole walk
 * on the UI thread through IUiThreadInvoker, because it reads open documents and their diagram
 * layers. Each macro's metadata is updated for the capture. Its original input and output metadata
 * lists are put back afterward.
 */
using Nevron.Diagram;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.DomainLayer.Entities.Elements;
using ProgramRelayFBD.DomainLayer.Macroes;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Macros;
using ProgramRelayFBD.Macroes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Settings
{
    public sealed class ModifiedOpenedMacrosStoreModelsProvider : IModifiedOpenedMacrosStoreModelsProvider
    {
        private readonly ISerializationView _serializationView;
        private readonly IUiThreadInvoker _uiThreadInvoker;

        public ModifiedOpenedMacrosStoreModelsProvider(
            ISerializationView serializationView,
            IUiThreadInvoker uiThreadInvoker)
        {
            _serializationView = serializationView ?? throw new ArgumentNullException(nameof(serializationView));
            _uiThreadInvoker = uiThreadInvoker ?? throw new ArgumentNullException(nameof(uiThreadInvoker));
        }

        public IReadOnlyDictionary<Guid, BaseDocumentStoreModel> GetStoreModels()
        {
            // The walk runs synchronously through the invoker, and the caller receives the
            // finished dictionary.
            return _uiThreadInvoker.Invoke(CreateStoreModels);
        }

        private IReadOnlyDictionary<Guid, BaseDocumentStoreModel> CreateStoreModels()
        {
            var result = new Dictionary<Guid, BaseDocumentStoreModel>();

            foreach (var macro in GetModifiedOpenedMacros())
            {
                // Internal macros are written before their outer macro, and writes are by key. A
                // macro reached twice keeps the model written last, for example as its own
                // document and as an internal macro of another.
                foreach (var internalMacro in macro.GetInternalMacroes())
                {
                    result[internalMacro.UniqueId] = CreateMacroStoreModel(internalMacro);
                }

                result[macro.UniqueId] = CreateMacroStoreModel(macro);
            }

            return result;
        }

        private IEnumerable<Macro> GetModifiedOpenedMacros()
        {
            // Open documents are taken in reverse order, and each view panel's views are flattened
            // to their documents. Distinct drops a document shown in several views, so it is
            // captured once before filtering to modified macros.
            return _serializationView.GetAllOpenDocuments()
                .Reverse()
                .Select(item => item.Client)
                .OfType<IViewPanel>()
                .SelectMany(item => item.GetAllViews())
                .Select(item => item.Document)
                .Distinct()
                .OfType<Macro>()
                .Where(item => item.IsModified);
        }

        private static MacroStoreModel CreateMacroStoreModel(Macro macro)
        {
            // The metadata lists are copied before anything runs. This lets the finally block put
            // them back even if CheckMacroRecursion, the metadata update or the conversion throws,
            // so the open macro keeps the metadata it had.
            List<MacroMetaDataInput> metadataInputs = macro.MetaData.Inputs.ToList();
            List<MacroMetaDataOutput> metadataOutputs = macro.MetaData.Outputs.ToList();

            try
            {
                macro.CheckMacroRecursion();
                macro.UpdateInputsOutputsMetaData();

                // Only nodes of the active layer are gathered, split by type into elements,
                // connectors and text shapes.
                List<Element> elements = macro.ActiveLayer.Nodes.OfType<Element>().ToList();
                List<Connector> connectors = macro.ActiveLayer.Nodes.OfType<Connector>().ToList();
                List<NTextShape> textShapes = macro.ActiveLayer.Nodes.OfType<NTextShape>().ToList();

                // The metadata goes through CreateWithoutScreenshot, so the store model carries no
                // screenshot.
                return MacroStoreModel.From(
                    macro.CreateSnapshot(null),
                    elements,
                    connectors,
                    textShapes,
                    MacroMetaData.CreateWithoutScreenshot(macro.MetaData));
            }
            finally
            {
                RestoreMetaData(macro.MetaData.Inputs, metadataInputs);
                RestoreMetaData(macro.MetaData.Outputs, metadataOutputs);
            }
        }

        private static void RestoreMetaData<T>(
            ICollection<T> target,
            IReadOnlyCollection<T> source)
        {
            // Clears the target and refills it with the saved items in their original order, so
            // the collection object itself stays the same.
            target.Clear();

            foreach (var item in source)
            {
                target.Add(item);
            }
        }
    }
}
