/*
 * Places the device's input and output elements on a drawing. Discrete and then analogue inputs
 * stack down the left edge, and discrete and then analogue outputs stack down the right edge, 20
 * units apart. All elements share one font scale computed from every title. They are gathered into
 * one list and inserted into the active layer as a single batch.
 */
using Nevron.Diagram;
using Nevron.Diagram.Batches;
using Nevron.Diagram.WinForm;
using Nevron.Dom;
using Nevron.GraphicsCore;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Factories.ElementBuilders;
using ProgramRelayFBD.Properties;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace ProgramRelayFBD
{
    internal sealed class InputOutputDefaultFactory : InputOutputBaseDeviceFactory
    {
        public InputOutputDefaultFactory(DeviceDescription description) : base(description)
        {
        }

        protected override void AddInputsOutputsToDocument(NDrawingDocument document)
        {
            // At least one view is needed, because the document bounds are fitted to the first
            // view before placement.
            if (document.Views.Length < 1)
            {
                throw new InvalidOperationException(Resources.String674);
            }
            var view = (DrawingView) document.Views[0];
            FitDocumentBoundsToView(document, view);

            // Числа входов и выходов устройства.
            var inputCount = _description.GetDiscreteInputCount();
            var inputAnalogCount = _description.GetAnalogInputCount();
            var outputCount = _description.GetDiscreteOutputCount();
            var outputAnalogCount = _description.GetAnalogOutputCount();

            // Each description list holds its discrete entries first and its analogue ones after
            // them, so analogue item i sits at index discrete count plus i.
            var inputDescriptions = _description.InputDescriptions;
            var outputDescriptions = _description.OutputDescriptions;

            var strings = new List<string>(inputDescriptions.Select(item => item.Title));
            strings.AddRange(outputDescriptions.Select(item => item.Title));
            // One scale is computed from all input and output titles together with a 10 by 10
            // size, so every element gets the same font scale.
            var elementScale = Jalmenex.ExternalInterfaces.ExtensionNevronMethods.CalculateCommonFontSize(strings, ElementBlock.FontName, new SizeF(10f, 10f));

            // РЕЗУЛЬТАТ: Список входов и выходов.
            var result = new NNodeList();

            var factory = ElementBuilder.Instance;

            // Для количества аналоговых и дискретных входов и выходов создается нужное количество елементов.
            float y = 0;

            // Discrete inputs share this director. Inputs pass null and then Discrete in the two
            // pin-type arguments, and outputs pass them the other way round.
            var builder = new InputOutputDirector(factory, ElementBlock.FontName, elementScale, null, VariableType.Discrete, 10f);

            for (int i = 0; i < inputCount; ++i)
            {
                var elementInput = ElementInput.Create(inputDescriptions[i], i, new NPointF(0.0f, y), builder);
                result.Add(elementInput);
                y += 20;
            }

            for (int i = 0; i < inputAnalogCount; ++i)
            {
                var number = inputCount + i;
                // Each analogue input gets its own director carrying its PinType, along with both
                // its overall index and its analogue index. With 8 discrete inputs, the second
                // analogue input has index 9 and analogue index 1.
                var input = ElementInputAnalogue.Create(inputDescriptions[number], i + inputCount, i, new NPointF(0.0f, y), new InputOutputDirector(factory, ElementBlock.FontName, elementScale, null, inputDescriptions[number].PinType, 10f));
                result.Add(input);

                y += 20;
            }

            // Outputs restart at the top of the column.
            y = 0;

            // Outputs are placed 10 units inside the document's right edge.
            var width = document.Width - 10;
            builder = new InputOutputDirector(factory, ElementBlock.FontName, elementScale, VariableType.Discrete, null, 10f);
            for (int i = 0; i < outputCount; ++i)
            {
                var location = new NPointF(width, y);
                var output = ElementOutput.Create(outputDescriptions[i], i, location, builder);
                result.Add(output);

                y += 20;
            }

            for (int i = 0; i < outputAnalogCount; ++i)
            {
                var number = outputCount + i;
                var location = new NPointF(width, y);
                // Analogue outputs follow the same indexing as analogue inputs: with 4 discrete
                // outputs, the first analogue output has index 4 and analogue index 0.
                var output = ElementOutputAnalogue.Create(outputDescriptions[number], number, i, location, new InputOutputDirector(factory, ElementBlock.FontName, elementScale, outputDescriptions[number].PinType, null, 10f));
                result.Add(output);
                y += 20;
            }

            // Входы и выхода вставляются в документ пакетом.
            var batch = new NBatchInsert(document, result);
            // The batch is inserted only if it reports that it can be; otherwise nothing is added
            // and no error is raised.
            if (batch.CanInsert(document.ActiveLayer, 0, false))
            {
                batch.Insert(document.ActiveLayer, 0, false);
            }
        }
    }
}
