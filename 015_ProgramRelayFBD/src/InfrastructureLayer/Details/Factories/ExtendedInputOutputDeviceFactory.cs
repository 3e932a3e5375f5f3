/*
 * Builds input and output blocks for a diagram from module descriptions and inserts them into the
 * document's active layer in one batch. Both lists share one font size computed from all titles.
 * Each element's module comes from a proxy using a host made by the injected factory, and its pin
 * type comes from the injected service. New inputs stack down from the lowest existing input at
 * the left edge, and new outputs from the lowest existing output near the right edge, 20 units
 * apart.
 */
using Nevron.Diagram;
using Nevron.Dom;
using Nevron.GraphicsCore;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.Elements.DynamicElements;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Factories.ElementBuilders;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.ApplicationLayer.Services;
using ProgramRelayFBD.Models;
using System;
using System.Drawing;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.Proxies;
using ProgramRelayFBD.Properties;


namespace ProgramRelayFBD.InfrastructureLayer.Details.Factories
{
    public class ExtendedInputOutputDeviceFactory : IExtendedInputOutputDeviceFactory
    {
        private readonly IModuleHostFactory _moduleHostFactory;
        private readonly IDetermineInputOutputPinTypeService _determinePinTypeService;

        public ExtendedInputOutputDeviceFactory(IModuleHostFactory moduleHostFactory, IDetermineInputOutputPinTypeService determinePinTypeService)
        {
            _moduleHostFactory = moduleHostFactory;
            _determinePinTypeService = determinePinTypeService;
        }

        public void AddNewInputsOutputs(NDrawingDocument document
            , IEnumerable<InOutDescription> inputDescriptions
            , IEnumerable<InOutDescription> outputDescriptions)
        {
            // Both sequences are materialised once, so the font size and the element builders
            // enumerate the same items.
            var inputOutputList = inputDescriptions.ToList();
            var outputList = outputDescriptions.ToList();

            var nodeList = new NNodeList();
            var calculatedFontSize = CalculateFontSize(inputOutputList.Concat(outputList));

            // AddInputs and AddOutputs are lazy iterators, so their view check and module loading
            // run here inside ToArray. Every node is built before any is inserted.
            nodeList.AddRange(AddInputs(document, inputOutputList, ElementBlock.FontName, calculatedFontSize).ToArray());
            nodeList.AddRange(AddOutputs(document, outputList, ElementBlock.FontName, calculatedFontSize).ToArray());

            InsertNodes(document, nodeList);
        }

        private IEnumerable<INNode> AddInputs(NDrawingDocument document, IEnumerable<InOutDescription> inputs, string fontName, float fontSize)
        {
            var inputDescriptions = inputs.ToList();
            if (!inputDescriptions.Any())
            {
                yield break;
            }

            // Checked only when there is something to add, so an empty list never throws, even for
            // a document without views.
            if (document.Views.Length < 1)
            {
                throw new InvalidOperationException(Resources.String674);
            }
            
            var host = _moduleHostFactory.Create();
            // The proxy is disposed when the iterator finishes or its enumerator is disposed,
            // after all modules have been fetched.
            using var dp = new DynamicInOutProxy();

            // Modules are fetched eagerly and in description order, so inputModules[i] belongs to
            // inputDescriptions[i] in the loop.
            var inputModules = inputDescriptions.Select(item => dp.GetModule(item.ModuleName, item.Company, host)).ToList();

            var builder = ElementBuilder.Instance;

            // Example: existing inputs at Y 0 and 40 give a start of 60, and three new inputs land
            // at 60, 80 and 100.
            var coordY = GetMaxYCoord(document.ActiveLayer.Nodes.OfType<BaseElementInput>());
            for (var i = 0; i < inputModules.Count; ++i)
            {
                var pinType = _determinePinTypeService.DetermineByInOutDescription(inputDescriptions[i]);
                var variableInfo = new InputVariableInfo(inputDescriptions[i].VariableIndex)
                {
                    NameVariable = inputDescriptions[i].Title,
                    TypeVariable = pinType
                };

                var inputElement = new InputDynamicElement(inputDescriptions[i], inputModules[i], variableInfo, new InputOutputDirector(
                builder, 
                fontName, 
                fontSize,
                new VariableType?(),
                pinType,
                10.0f), new NPointF(0, coordY));
                inputElement.Initialize();

                yield return inputElement;

                coordY += 20.0f;
            }
        }

        private IEnumerable<INNode> AddOutputs(
            NDrawingDocument document, 
            IEnumerable<InOutDescription> outputs,
            string fontName, 
            float fontSize)
        {
            var outputDescriptions = outputs.ToList();
            if (!outputDescriptions.Any())
            {
                yield break;
            }

            if (document.Views.Length < 1)
            {
                throw new InvalidOperationException(Resources.String674);
            }
            
            var host = _moduleHostFactory.Create();
            using var dp = new DynamicInOutProxy();

            var outputModules = outputDescriptions.Select(item => dp.GetModule(item.ModuleName, item.Company, host)).ToList();

            var builder = ElementBuilder.Instance;

            var coordY = GetMaxYCoord(document.ActiveLayer.Nodes.OfType<BaseElementOutput>());
            // Outputs sit 10 units inside the document's right edge, and all new outputs share
            // this X.
            var coordX = document.Bounds.Width - 10f; 
            for (var i = 0; i < outputModules.Count; ++i)
            {
                var pinType = _determinePinTypeService.DetermineByInOutDescription(outputDescriptions[i]);
                var variableInfo = new OutputVariableInfo(outputDescriptions[i].VariableIndex)
                {
                    NameVariable = outputDescriptions[i].Title, 
                    TypeVariable = pinType
                };

                var outputElement = new OutputDynamicElement(
                    outputDescriptions[i], 
                    outputModules[i], 
                    variableInfo, 
                    new InputOutputDirector(
                    builder, 
                    fontName,
                    fontSize,
                    pinType,
                    new VariableType?(), 
                    10.0f), 
                    new NPointF(coordX, coordY));
                outputElement.Initialize();

                yield return outputElement;

                coordY += 20.0f;
            }
        }

        /// <summary>
        /// Returns 0 when there are no elements; otherwise 20 below the largest Location.Y among
        /// them.
        /// </summary>
        private static float GetMaxYCoord(IEnumerable<Element> documentEndings)
        {
            var elementList = documentEndings.ToList();
            if (!elementList.Any())
            {
                return 0;
            }


            var element = elementList.Max(i => i.Location.Y);
            var coordY = element + 20.0f;

            return coordY;
        }

        /// <summary>
        /// Titles of both inputs and outputs go in together, so every new element shares one font
        /// size, measured with the block font against a 10 by 10 size.
        /// </summary>
        private static float CalculateFontSize(IEnumerable<InOutDescription> inOutDescriptions) =>
            inOutDescriptions.Select(item => item.Title)
                .CalculateCommonFontSize(ElementBlock.FontName, new SizeF(10,10)); 

        private static void InsertNodes(NDrawingDocument document, NNodeList nodes)
        {
            var nBatchInsert = new Nevron.Diagram.Batches.NBatchInsert(document, nodes);
            // If the batch cannot be inserted into the active layer, nothing is inserted and no
            // error is raised.
            if (nBatchInsert.CanInsert(document.ActiveLayer))
            {
                nBatchInsert.Insert(document.ActiveLayer);
            }
        }
    }
}
