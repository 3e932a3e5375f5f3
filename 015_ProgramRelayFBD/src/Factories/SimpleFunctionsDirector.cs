/*
 * Lays out a simple function block and registers its ports. ConcreteBuild yields the frame first.
 * Then, for each input, it yields an optional label and a pin, followed by an optional output pin
 * and label, and last the title over the whole frame. Each pin is added to the inherited _ports:
 * inputs get ids from zero, and the output takes the next id. Because ConcreteBuild is an
 * iterator, primitives and ports are produced only while the caller enumerates it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nevron.Diagram;
using Nevron.GraphicsCore;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.Factories.ElementBuilders;
using ProjectResources = ProgramRelayFBD.Properties.Resources;

namespace ProgramRelayFBD.Factories
{
    /// <summary>
    /// Построитель простых функций: входы слева, не больше одного выхода справа, обозначение
    /// посередине рамки.
    /// </summary>
    [Serializable]
    internal sealed class SimpleFunctionsDirector : ElementBaseDirector
    {
        private readonly ElementBuilder _elementBuilder;
        /// <summary>
        /// Copied once in the constructor; its count sets the block height.
        /// </summary>
        private readonly List<InputDescription> _inputs;
        /// <summary>
        /// Item1 is the output label, which may be empty; Item2 is its data type.
        /// </summary>
        private readonly Tuple<string, VariableType> _output;
        private readonly bool _isFloating;

        /// <param name="elementBuilder">Строитель примитивов.</param>
        /// <param name="inputs">Входы функции.</param>
        /// <param name="output">Имя и тип выхода; null - у функции нет выхода.</param>
        /// <param name="isFloating">Признак, что порты принимают тип подключённых линий.</param>
        public SimpleFunctionsDirector(ElementBuilder elementBuilder,
            IEnumerable<InputDescription> inputs,
            Tuple<string, VariableType> output = null,
            bool isFloating = false)
        {
            _elementBuilder = elementBuilder;
            // A null inputs sequence throws here, because ToList needs a source.
            _inputs = inputs.ToList();
            _output = output;
            _isFloating = isFloating;
        }

        protected override IEnumerable<NPrimitiveModel> ConcreteBuild(Element element)
        {
            // Ширина кратна 5 мм и не меньше 10 мм, на каждый вход приходится строка 5 мм.
            float width = Math.Max(GetMaxWidth(new[] { element.Title }), 10f);
            // Rounds the width up to a multiple of 5. For example, 12 gives (5 - 2) % 5 = 3, so
            // 15; a width of 15 gives (5 - 0) % 5 = 0 and stays 15.
            width += (5 - width % 5) % 5;
            // With no inputs the height is still 5; three inputs give 15.
            float height = Math.Max(_inputs.Count, 1) * 5f;

            NPrimitiveModel frame = _elementBuilder.BuildRectanglePrimitive(new NRectangleF(0, 0, width, height));
            frame.StyleSheetName = element.GetStyleName();
            yield return frame;

            // Counts the inputs, so the output id equals the input count. For example, three
            // inputs take ids 0, 1 and 2, and the output takes 3.
            int portId = 0;
            float positionY = 0;
            foreach (var input in _inputs)
            {
                // The pin sits in the middle of its 5 mm row and runs from -2.5 to 0, sticking out
                // of the frame on the left.
                float innerY = positionY + 2.5f;
                if (!string.IsNullOrEmpty(input.Name))
                    yield return _elementBuilder.BuildInputTextPrimitive(input.Name, new NRectangleF(0, positionY, width / 2, 5));

                // The port is created with the pin's UniqueId and Name, which ties the port to
                // this line. The name is InputName followed by the input index.
                var pin = _elementBuilder.BuildPinLinePrimitive(-2.5f, innerY, 0, innerY,
                    $"{ProjectResources.InputName}{portId}", input.InputType, Guid.NewGuid());
                // The port floats if the whole block floats or this input does.
                _ports.Add(new PortConnection(pin.UniqueId, pin.Name, PointIndexMode.UseBorder, 0, PortType.Input,
                    new PrimitivePortDataType(input.InputType))
                {
                    Id = portId++,
                    IsPortFloating = _isFloating || input.IsFloating
                });
                yield return pin;
                positionY += 5;
            }

            if (_output != null)
            {
                // The output sits at the vertical centre of the frame. For example, a height of 15
                // puts it at 7.5, running 2.5 outward from the right edge.
                float innerY = height / 2;
                var pin = _elementBuilder.BuildPinLinePrimitive(width, innerY, width + 2.5f, innerY,
                    $"{ProjectResources.OutputName}0", _output.Item2, Guid.NewGuid());
                // The output floats only when the whole block does; input flags have no effect on
                // it.
                _ports.Add(new PortConnection(pin.UniqueId, pin.Name, PointIndexMode.UseEnd, 0, PortType.Output,
                    new PrimitivePortDataType(_output.Item2))
                {
                    Id = portId,
                    IsPortFloating = _isFloating
                });
                yield return pin;
                // The label takes the right half of the 5 mm row centred on the output pin.
                if (!string.IsNullOrEmpty(_output.Item1))
                    yield return _elementBuilder.BuildOutputTextPrimitive(_output.Item1, new NRectangleF(width / 2, innerY - 2.5f, width / 2, 5));
            }

            // The title is yielded last and centred over the whole frame, under the name
            // TitlePrimitiveName.
            yield return _elementBuilder.BuildIdentificatorPrimitive(element.Title, new NRectangleF(0, 0, width, height),
                ElementBlock.FontName, ElementBlock.FontSize);
        }
    }
}
