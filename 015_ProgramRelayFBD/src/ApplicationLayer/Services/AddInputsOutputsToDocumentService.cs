/*
 * Builds a relay scheme's input and output blocks from a DeviceDescription and inserts them into a
 * Nevron drawing document in one batch. Each description is resolved to a module through the
 * dynamic in/out proxy and typed by the pin-type service. It is then wrapped in a variable-info
 * object and turned into an element by a lazy generator that stacks blocks 20 units apart. Inputs
 * sit at x 0 and outputs near the right edge. The extension-module path also finds a free vertical
 * gap on the active layer, adds the slot number to titles and records the new elements' ids on the
 * module info.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Nevron.Collections;
using Nevron.Diagram;
using Nevron.Diagram.Batches;
using Nevron.Dom;
using Nevron.Filters;
using Nevron.GraphicsCore;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.Elements.DynamicElements;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Factories.ElementBuilders;
using ProgramRelayFBD.Models;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.Services
{
    public class AddInputsOutputsToDocumentService
    {
        /// <summary>
        /// Resolves each description's module from its module name and company; _moduleHost is
        /// passed along on every call.
        /// </summary>
        private readonly IDynamicInOutProxy _dynamicInOutProxy;
        /// <summary>
        /// Supplies the pin type for both device and extension-module descriptions; a null value
        /// here makes the constructor throw ArgumentNullException.
        /// </summary>
        private readonly IDetermineInputOutputPinTypeService _determineInputOutputPinTypeService;
        private readonly IModuleHost _moduleHost;

        public AddInputsOutputsToDocumentService(IDynamicInOutProxy dynamicInOutProxy, IDetermineInputOutputPinTypeService determineInputOutputPinTypeService, IModuleHost moduleHost)
        {
          _dynamicInOutProxy = dynamicInOutProxy;
          _determineInputOutputPinTypeService = determineInputOutputPinTypeService ?? throw new ArgumentNullException(nameof(determineInputOutputPinTypeService));
          _moduleHost = moduleHost;
        }

        /// <summary>
        /// Places device inputs from y 0 down the left edge and outputs from y 0 at the document
        /// width minus 10. Nothing is added if the batch cannot be inserted into the active layer,
        /// and no exception reports that case.
        /// </summary>
        public void AddByDeviceDescription(DeviceDescription deviceDescription, NDrawingDocument drawingDocument)
        {
            var inOutDescriptions = deviceDescription.InputDescriptions;
            var outDescriptions = deviceDescription.OutputDescriptions;

            // Modules are built in description order, so index i in a module list matches index i
            // in its description list, which the generators below rely on.
            var inputModules = new List<IInputOutputModule>(inOutDescriptions.Select(item => _dynamicInOutProxy.GetModule(item.ModuleName, item.Company, _moduleHost)));
            var outputModules = new List<IInputOutputModule>(outDescriptions.Select(item => _dynamicInOutProxy.GetModule(item.ModuleName, item.Company, _moduleHost)));

            // Union drops duplicate titles before the shared font size is computed; every block
            // then gets this one size.
            float commonFontSize = inOutDescriptions.Select(item => item.Title).Union(outDescriptions.Select(item => item.Title)).CalculateCommonFontSize(ElementBlock.FontName, new SizeF(10, 10));

            var dynamicElements = new NNodeList();

            var elementBuilderInstance = ElementBuilder.Instance;

            // ToArray forces the lazy generator here, so each element is created and initialized
            // before the batch is built.
            dynamicElements.AddRange(CreateInputDynamicElements(inputModules, inOutDescriptions, elementBuilderInstance, ElementBlock.FontName, commonFontSize).ToArray());

            // Outputs are anchored 10 units in from the document's Width; the extension-module
            // path uses Bounds.Width instead.
            float xCoordinateOutput = drawingDocument.Width - 10f;

            dynamicElements.AddRange(CreateOutputDynamicElements(outputModules, outDescriptions, elementBuilderInstance, ElementBlock.FontName, commonFontSize, xCoordinateOutput).ToArray());

            var insertDynamicElements = new NBatchInsert(drawingDocument, dynamicElements);

            // When CanInsert returns false for the active layer, the built elements are discarded.
            if (insertDynamicElements.CanInsert(drawingDocument.ActiveLayer))
            {
                insertDynamicElements.Insert(drawingDocument.ActiveLayer);
            }
        }

        /// <summary>
        /// Adds an extension module's blocks between or below the existing ones, then fits the
        /// document to its content. A document with no view is rejected with
        /// InvalidOperationException before any module is resolved.
        /// </summary>
        public void AddByExtensionModuleDescription(DeviceDescription description, NDrawingDocument drawingDocument, IDeviceModuleModelInfo deviceModuleInfo)
        {
            
            if (drawingDocument.Views.Length < 1)
            {
              throw new InvalidOperationException(Resources.String674);
            }
             
            var inOutDescriptions = description.InputDescriptions;
            var outDescriptions = description.OutputDescriptions;

            
            var inputModules = new List<IInputOutputModule>(inOutDescriptions.Select(item => _dynamicInOutProxy.GetModule(item.ModuleName, item.Company, _moduleHost)));
            var outputModules = new List<IInputOutputModule>(outDescriptions.Select(item => _dynamicInOutProxy.GetModule(item.ModuleName, item.Company, _moduleHost)));

            // One start y is shared by both columns so the module's inputs and outputs begin
            // level.
            float startYCoordinate = GetStartYCoordinate(drawingDocument, description.InputDescriptions.Count, description.OutputDescriptions.Count);

            uint moduleSlotNumber = deviceModuleInfo.SlotNumber;
            
            // Each title gets the slot number plus one on a new line: slot 0 turns "AI1" into
            // "AI1", a line break and "(1)". These extended titles feed both the font size and the
            // element captions.
            var inputElementFullTitles = inOutDescriptions.Select(item => GetExtendedTitle(item.Title, moduleSlotNumber, Environment.NewLine)).ToList();
            var outputElementFullTitles = outDescriptions.Select(item => GetExtendedTitle(item.Title, moduleSlotNumber, Environment.NewLine)).ToList();
            // Concat keeps duplicate titles, unlike the Union in the device path.
            float commonFontSize = inputElementFullTitles.Concat(outputElementFullTitles).CalculateCommonFontSize(ElementBlock.FontName, new SizeF(10f, 10f));

            var elementBuilderInstance = ElementBuilder.Instance;

            var moduleInputElements = new List<Element>();
            
            // AddRange enumerates the generator, so each element is created, placed and
            // initialized at this point.
            moduleInputElements.AddRange(CreateModuleElements(deviceModuleInfo, inputModules, inOutDescriptions, inputElementFullTitles, 
                elementBuilderInstance, ElementBlock.FontName, commonFontSize, startYCoordinate));

            var moduleOutputElements = new List<Element>();

            float xCoordinateOutput = drawingDocument.Bounds.Width - 10f;

            moduleOutputElements.AddRange(CreateModuleOutputElements(deviceModuleInfo, outputModules, outDescriptions, outputElementFullTitles, 
                elementBuilderInstance, ElementBlock.FontName, commonFontSize, xCoordinateOutput, startYCoordinate));

            var modifyBatch = new NBatchInsert(drawingDocument,
                new NNodeList(moduleInputElements.Concat(moduleOutputElements).ToArray()));

            // Resizing and id recording happen only after a successful insert, so deviceModuleInfo
            // gains ids only for elements actually placed on the layer.
            if (modifyBatch.CanInsert(drawingDocument.ActiveLayer))
            {
                modifyBatch.Insert(drawingDocument.ActiveLayer);
                
                // Runs after the insert so the new blocks count as content; the margins are zero.
                drawingDocument.SizeToContent(new NSizeF(20f, 100f), new NMargins(0));
                
                // Ids are appended in creation order, which follows the order of the module's
                // descriptions.
                deviceModuleInfo.InputIdentificators.AddRange(moduleInputElements.Select(item=>item.UniqueId));
                
                deviceModuleInfo.OutputIdentificators.AddRange(moduleOutputElements.Select(item=>item.UniqueId));
            }
        }

        /// <summary>
        /// Lazily yields one ModuleOutputElement per output module at xCoordinate, starting at
        /// yCoordinate and moving 20 down each time; three outputs from y 40 land at 40, 60 and 80.
        /// The module, description and title lists must be index-aligned, and the module count sets
        /// how many are made.
        /// </summary>
        private IEnumerable<ModuleOutputElement> CreateModuleOutputElements(IDeviceModuleModelInfo deviceModuleInfo,
            IList<IInputOutputModule> outputModules, IList<InOutDescription> outputDescriptions, IList<string> outputElementTitles,
            ElementBuilder builder, string fontName, float fontSize, float xCoordinate, float yCoordinate)
        {
            for (int i = 0; i < outputModules.Count; i++)
            {
                var variableType = _determineInputOutputPinTypeService.DetermineByExtensionModuleInOutDescription(outputDescriptions[i]);

                // When the pin type equals (VariableType)(-1), the variable info gets
                // default(VariableType), while the director below still receives the type as
                // determined.
                var outputVariableInfo = new ModuleOutputVariableInfo(variableType == (VariableType)(-1)
                    ? default(VariableType)
                    : variableType, deviceModuleInfo, outputDescriptions[i].VariableIndex)
                { NameVariable = outputDescriptions[i].Title };

                // The caption is the extended title, while NameVariable keeps the plain
                // description title.
                var moduleOutputElement = new ModuleOutputElement(
                    outputElementTitles[i], outputDescriptions[i], outputModules[i], outputVariableInfo,
                    new InputOutputDirector(builder, fontName, fontSize, variableType),
                    new NPointF(xCoordinate, yCoordinate), deviceModuleInfo);

                // Initialize runs before the yield, so consumers always receive a built element.
                moduleOutputElement.Initialize(null);

                yield return moduleOutputElement;

                // This step runs after the yield, so it takes effect when the consumer requests
                // the next element.
                yCoordinate += 20;
            }
        }

        /// <summary>
        /// Input counterpart of CreateModuleOutputElements, with the same alignment rules and
        /// 20-unit step, but its blocks sit at x 0.
        /// </summary>
        private IEnumerable<ModuleInputElement> CreateModuleElements(
            IDeviceModuleModelInfo deviceModuleInfo, IList<IInputOutputModule> inputModules, IList<InOutDescription> inputDescriptions, IList<string> inputElementTitles,
            ElementBuilder builder, string fontName, float fontSize, float yCoordinate)
        {
            for (int i = 0; i < inputModules.Count; i++)
            {
                var variableType = _determineInputOutputPinTypeService.DetermineByExtensionModuleInOutDescription(inputDescriptions[i]);

                // Line breaks in the title become spaces in NameVariable, so a two-line title
                // gives a one-line variable name.
                var inputVariableInfo = new ModuleInputVariableInfo(variableType == (VariableType)(-1)
                    ? default(VariableType)
                    : variableType, deviceModuleInfo, inputDescriptions[i].VariableIndex)
                { NameVariable = inputDescriptions[i].Title.Replace(Environment.NewLine, " ") };

                var moduleInputElement = new ModuleInputElement(
                    inputElementTitles[i], inputDescriptions[i], inputModules[i], inputVariableInfo,
                    new InputOutputDirector(builder, fontName, fontSize, null, variableType),
                    new NPointF(0, yCoordinate), deviceModuleInfo);

                moduleInputElement.Initialize(null);

                yield return moduleInputElement;

                yCoordinate += 20;
            }
        }

        /// <summary>
        /// Device-level input generator: blocks start at (0, 0) and step 20 down. The type from
        /// DetermineByInOutDescription goes to the variable info without the (VariableType)(-1)
        /// substitution used for module pins.
        /// </summary>
        private IEnumerable<INNode> CreateInputDynamicElements(
            IList<IInputOutputModule> inputModules, IList<InOutDescription> inputDescriptions,
            ElementBuilder builder, string fontName, float fontSize)
        {
            float yCoordinate = 0.0f;

            for (int i = 0; i < inputModules.Count; i++)
            {
                var variableType = _determineInputOutputPinTypeService.DetermineByInOutDescription(inputDescriptions[i]);

                var inputVariableInfo = new InputVariableInfo(inputDescriptions[i].VariableIndex)
                { NameVariable = inputDescriptions[i].Title, TypeVariable = variableType };
    
                var inputDynamicElement = new InputDynamicElement(
                    inputDescriptions[i], inputModules[i], inputVariableInfo,
                    new InputOutputDirector(builder, fontName, fontSize, null, variableType),
                    new NPointF(0, yCoordinate));

                inputDynamicElement.Initialize(null);

                yield return inputDynamicElement;

                yCoordinate += 20;
            }
        }

        /// <summary>
        /// Output counterpart of CreateInputDynamicElements, placing blocks at the given x from y
        /// 0.
        /// </summary>
        private IEnumerable<INNode> CreateOutputDynamicElements(
            IList<IInputOutputModule> outputModules, IList<InOutDescription> outputDescriptions,
            ElementBuilder builder, string fontName, float fontSize, float xCoordinate)
        {
            float yCoordinate = 0.0f;

            for (int i = 0; i < outputModules.Count; i++)
            {
                var variableType = _determineInputOutputPinTypeService.DetermineByInOutDescription(outputDescriptions[i]);

                OutputVariableInfo outputVariableInfo = new OutputVariableInfo(outputDescriptions[i].VariableIndex)
                { NameVariable = outputDescriptions[i].Title, TypeVariable = variableType };

                OutputDynamicElement moduleOutputElement = new OutputDynamicElement(
                    outputDescriptions[i], outputModules[i], outputVariableInfo,
                    new InputOutputDirector(builder, fontName, fontSize, variableType),
                    new NPointF(xCoordinate, yCoordinate));

                moduleOutputElement.Initialize(null);

                yield return moduleOutputElement;

                yCoordinate += 20;
            }
        }

        /// <summary>
        /// Joins the title, the separator and the slot number plus one in parentheses; slot 2 with
        /// separator " " gives "title (3)".
        /// </summary>
        private static string GetExtendedTitle(string title, uint slotNumber, string separator)
        {
            return title + separator + "(" + (slotNumber + 1u).ToString() + ")";
        }

        /// <summary>
        /// Picks a start y for a module's new blocks by searching the active layer's existing input
        /// and output columns for a gap tall enough for each.
        /// </summary>
        private static float GetStartYCoordinate(NDrawingDocument document, int moduleInputsCount, int moduleOutputsCount)
        {
            var activeLayer = document.ActiveLayer;

            // Existing inputs and outputs are searched separately because each column needs its
            // own gap.
            NNodeList nodeListInput = activeLayer.Children(new NInstanceOfTypeFilter(typeof(BaseElementInput)));

            NNodeList nodeListOutput = activeLayer.Children(new NInstanceOfTypeFilter(typeof(BaseElementOutput)));

            // Space needed is 20 units per block plus 20: three inputs need 80.
            float moduleInputElementsLength = 20 * (moduleInputsCount + 1);

            float moduleOutputElementsListLength = 20 * (moduleOutputsCount + 1);

            // The gap search compares neighbouring elements, so both lists are sorted with
            // NodeCoordinatesComparer first.
            nodeListInput.Sort(NodeCoordinatesComparer.Instance);

            nodeListOutput.Sort(NodeCoordinatesComparer.Instance);

            INNode[] inputElements = new INNode[nodeListInput.Count];
            nodeListInput.CopyTo(inputElements, 0);

            // NaN means the input column has no suitable gap; the output result below works the
            // same way.
            float startYInput = FindLocationForNewElementsBetweenCurrentOnes(
                inputElements, moduleInputElementsLength);

            INNode[] outputElements = new INNode[nodeListOutput.Count];
            nodeListOutput.CopyTo(outputElements, 0);

            float startYOutput = FindLocationForNewElementsBetweenCurrentOnes(
                outputElements, moduleOutputElementsListLength);

            // If the columns have no gap large enough at the same height, blocks go 20 below the
            // lowest existing block. With no existing blocks at all, they start at the top.
            return float.IsNaN(startYInput) || float.IsNaN(startYOutput) || startYInput != startYOutput
              ? inputElements.Concat(outputElements).OfType<Element>()
                    .Select(e => e.Location.Y).DefaultIfEmpty(-20f).Max() + 20
              : startYInput;
        }

        /// <summary>
        /// Scans neighbouring pairs for a gap of at least moduleElementsLength and returns the y 20
        /// below the upper element. With length 80 (three blocks) and elements at y 0 and 100, the
        /// gap is 100 and no element lies in y 10..80, so the result is 20.
        /// </summary>
        private static float FindLocationForNewElementsBetweenCurrentOnes(INNode[] schemeElements, float moduleElementsLength)
        {
            // Each step reads the next element, so the loop stops one short of the end; with fewer
            // than two elements it never runs and the result is NaN.
            for (int i = 0; i < schemeElements.Length - 1; i++)
            {
                var current = (Element)schemeElements[i];

                if (((Element)schemeElements[i + 1]).Location.Y - current.Location.Y >= moduleElementsLength &&
                  
                  !schemeElements.Any(item =>
                  {
                      var elem = (Element)item;
                      // The lower bound is 10 below the current element, so the current element
                      // itself is not counted as an overlap.
                      return elem.Location.Y >= current.Location.Y + 10 &&
                             elem.Location.Y <= current.Location.Y + moduleElementsLength;
                  }))
                {
                    return current.Location.Y + 20;
                }
            }

            // NaN makes GetStartYCoordinate fall back to placing the blocks below the lowest
            // existing one.
            return float.NaN;
        }
    }
}
