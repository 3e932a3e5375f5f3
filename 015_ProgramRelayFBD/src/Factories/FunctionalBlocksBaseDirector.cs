/*
 * Lays out a functional block as diagram primitives, using the input and output descriptions fixed
 * at construction. It first yields a frame sized from measured label widths, then a line under the
 * title row and a separator drawn by the subclass. Input labels follow on the left and output
 * labels on the right, each with pin lines where applicable, and the title comes last. Each pin
 * line is also registered as a port in the inherited list while the sequence is enumerated, so the
 * ports exist only after a full pass. All geometry is in millimetres, with 5 mm rows.
 * CreateSnapshot exports the descriptions as parallel arrays.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Nevron.Diagram;
using Nevron.GraphicsCore;
using Jalmenex.ProgrammableRelay;

using ProjectResources = ProgramRelayFBD.Properties.Resources;

using ProgramRelayFBD.Factories.ElementBuilders;
using ProgramRelayFBD.DomainLayer.ElementBuilders;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;

namespace ProgramRelayFBD.Factories
{
    [Serializable]
    internal abstract class FunctionalBlocksBaseDirector : ElementBaseDirector
    {
        protected readonly ElementBuilder _elementBuilder;

        /// <summary>
        /// The constructor copies these lists, so later changes to the caller's collections do not
        /// alter the layout.
        /// </summary>
        private readonly List<InputDescription> _inputs;

        private readonly List<OutputDescription> _outputs;

        protected abstract IEnumerable<NPrimitiveModel> BuildVerticalSeparator(float startX, float startY, float endX, float endY);

        protected FunctionalBlocksBaseDirector(
            ElementBuilder elementBuilder,
            IEnumerable<InputDescription> inputs,
            IEnumerable<OutputDescription> outputs)
        {
            _elementBuilder = elementBuilder;
            this._inputs = new List<InputDescription>(inputs);
            this._outputs = new List<OutputDescription>(outputs);
        }

        protected override IEnumerable<NPrimitiveModel> ConcreteBuild(Element element)
        {
            float inputMaxWidth =      ElementBaseDirector.GetMaxWidth(_inputs.ConvertAll<string>((item) => item.Name));
            float outputMaxWidth =     ElementBaseDirector.GetMaxWidth(_outputs.ConvertAll<string>((item) => item.Name));
            // The title is measured with three digits appended, so the identifier row is wider
            // than the bare title.
            float identifierMaxWidth = ElementBaseDirector.GetMaxWidth(new string[] { element.Title + "999" });

            // ширина элементов
            //  ширина одного элемента должна быть минимум 5 мм
            float partWidth = Math.Max(Math.Max(inputMaxWidth, outputMaxWidth), 5f);
            //  ширина элемента с идентификатором
            float commonWidth = Math.Max(identifierMaxWidth, partWidth * 2);
            // Rounds up to the next multiple of 5 mm, and an exact multiple still grows by 5. For
            // example, 12 becomes 15, and 10 also becomes 15.
            commonWidth += (5 - commonWidth % 5);
            //  высота = идентификатор + строки входов/выходов
            float height = 5f + Math.Max(5, Math.Max(this._inputs.Count, this._outputs.Count) * 2.5f * 2);

            // Создаём прямоугольник и возвращаем его для элемента
            NPrimitiveModel frame = _elementBuilder.BuildRectanglePrimitive(new NRectangleF(0, 0, commonWidth, height));
            frame.StyleSheetName = element.GetStyleName();

            // The frame height is 5 mm for the title row plus 5 mm per row of the longer side,
            // with a minimum of 5. For example, 3 inputs and 2 outputs give 5 + 15 = 20 mm.
            yield return frame;

            // линия под идентификатором
            NPrimitiveModel identificatorLine = _elementBuilder.BuildLinePrimitive(0, 5, commonWidth, 5);

            yield return identificatorLine;

            // Разделитель
            float separatorCenter = commonWidth / 2;

            // The separator runs down the centre, from the bottom of the title row to the bottom
            // of the frame, splitting the input half from the output half.
            foreach (NPrimitiveModel primitive in BuildVerticalSeparator(separatorCenter, 5, separatorCenter, height))
                yield return primitive;

            // входы и выходы блока
            // выходы справа, входы слева
            float positionY;
            // One counter numbers the ports across inputs and then outputs. With two visible
            // inputs, the first output gets Id 2.
            int portId = 0;

            // Значения входов
            positionY = 5;
            // Advances only for visible inputs, so the pin name suffixes stay consecutive even
            // when hidden inputs sit between them.
            int inputValueFieldNameIndex = 0;

            foreach (var inputTitle in _inputs)
            {
                // Название входа
                NPrimitiveModel inputTextPrimitive = _elementBuilder.BuildInputTextPrimitive(inputTitle.Name, new NRectangleF(0, positionY, partWidth, 5));

                yield return inputTextPrimitive;

                // Если вход является открытым для перезаписи в устройстве - рисуем псевдопоследовательность от pin к input блока
                if (inputTitle.Visibled)
                {
                    // Only inputs marked Visibled get a pin and a port. The pin is a 2.5 mm stub
                    // left of the frame, at the vertical centre of the row.
                    float innerY = positionY + 2.5f;
                    // Псевдопоследовательность
                    var postfix = _elementBuilder.BuildPinLinePrimitive(-2.5f, innerY,
                        0, innerY,
                        $"{ProjectResources.InputName}{inputValueFieldNameIndex}",
                        GetTypeForInput(inputTitle),
                        Guid.NewGuid());

                    // The port reuses the pin's UniqueId and Name, so the port and its drawn pin
                    // refer to the same primitive.
                    _ports.Add(new PortConnection(postfix.UniqueId, postfix.Name, PointIndexMode.UseBorder, 0, PortType.Input, CreatePortDataTypeForInput(inputTitle))
                    {
                        Id = portId++
                    });
                    yield return postfix;

                    inputValueFieldNameIndex++;
                }

                string nameInputValuePrimitive = inputTitle.NameInputValuePrimitive;
                // A value field is added only when the description names one, and it is positioned
                // relative to the input's label primitive.
                if (!String.IsNullOrEmpty(nameInputValuePrimitive))
                    yield return _elementBuilder.BuildInputValuePrimitive(
                        nameInputValuePrimitive,
                        inputTextPrimitive);

                // Every input advances the row by 5 mm, pinned or not, so labels line up with the
                // frame height computed above.
                positionY += 5;
            }

            // Выходы и значения выходов
            positionY = 5;
            // Outputs restart at the top row, so output i shares a row with input i on the right
            // half.
            int outputFieldNameIndex = 0;

            foreach (OutputDescription outputTitle in _outputs)
            {
                // Название выхода
                yield return _elementBuilder.BuildOutputTextPrimitive(outputTitle.Name, new NRectangleF(commonWidth - partWidth, positionY, partWidth, 5));

                // Псевдопоследовательность
                float innerY = positionY + 2.5f;
                // Every output gets a pin, a 2.5 mm stub just right of the frame at the centre of
                // the row.
                var postfix = _elementBuilder.BuildPinLinePrimitive(
                    commonWidth, innerY,
                    commonWidth + 2.5f, innerY,
                    $"{ProjectResources.OutputName}{outputFieldNameIndex}",
                    GetTypeForOutput(outputTitle),
                    Guid.NewGuid());

                // Output ports use PointIndexMode.UseEnd, while input ports use UseBorder.
                _ports.Add(new PortConnection(postfix.UniqueId, postfix.Name, PointIndexMode.UseEnd, 0, PortType.Output, CreatePortDataTypeForOutput(outputTitle))
                {
                    Id = portId++
                });
                yield return postfix;

                outputFieldNameIndex++;

                positionY += 5;
            }

            // Идентификатор блока
            yield return _elementBuilder.BuildIdentificatorPrimitive(
                element.Title,
                new NRectangleF(0, 0, commonWidth, 5), ElementBlock.FontName, ElementBlock.FontSize);
        }

        /// <summary>
        /// The arrays are parallel: index i of the name, type and range arrays describes the same
        /// input or output, in construction order.
        /// </summary>
        public FunctionalBlocksDirectorSnapshot CreateSnapshot()
        {
            return new FunctionalBlocksDirectorSnapshot(
                _inputs.Select(item => item.Name).ToArray(),
                _inputs.Select(item => item.InputType).ToArray(),
                _inputs.Select(item => item.ArrayRanges).ToArray(),
                _outputs.Select(item => item.Name).ToArray(),
                _outputs.Select(item => item.Type).ToArray(),
                _outputs.Select(item => item.ArrayRanges).ToArray());
        }

        private static PortDataType CreatePortDataTypeForInput(InputDescription inputDescription)
        {
            // Any array range turns the port into an array of the declared element type; with no
            // ranges it is a primitive port of that type.
            if (inputDescription.ArrayRanges.Any())
            {
                return new ArrayPortDataType(new ArrayType(inputDescription.InputType, inputDescription.ArrayRanges));
            }

            return new PrimitivePortDataType(inputDescription.InputType);
        }

        private static PortDataType CreatePortDataTypeForOutput(OutputDescription outputDescription)
        {
            if (outputDescription.ArrayRanges.Any())
            {
                return new ArrayPortDataType(new ArrayType(outputDescription.Type, outputDescription.ArrayRanges));
            }

            return new PrimitivePortDataType(outputDescription.Type);
        }

        /// <summary>
        /// The pin reports Array for a ranged input, whereas its port data type keeps the element
        /// type inside ArrayType.
        /// </summary>
        private static VariableType GetTypeForInput(InputDescription inputDescription)
        {
            if (!inputDescription.ArrayRanges.Any())
            {
                return inputDescription.InputType;
            }

            return VariableType.Array;
        }

        private static VariableType GetTypeForOutput(OutputDescription outputDescription)
        {
            if (!outputDescription.ArrayRanges.Any())
            {
                return outputDescription.Type;
            }

            return VariableType.Array;
        }
    }
}
