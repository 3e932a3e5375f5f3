using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Nevron.Dom;
using Nevron.GraphicsCore;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.Simulation;

namespace ProgramRelayFBD
{
    public abstract partial class Element
    {
        [NonSerialized]
        private List<ShapeValue> _inputsValueShapes;

        [NonSerialized]
        private List<ShapeValue> _outputValueShapes;

        /// <summary>
        /// Фигуры, которые при моделировании и отладке показывают значения входов блока.
        /// </summary>
        public List<ShapeValue> InputsValueShapes => _inputsValueShapes ??= new List<ShapeValue>();

        /// <summary>
        /// Фигуры, которые при моделировании и отладке показывают значения выходов блока.
        /// </summary>
        public List<ShapeValue> OutputValueShapes => _outputValueShapes ??= new List<ShapeValue>();

        /// <summary>
        /// Строит фигуры значений у выводов блока и добавляет их в список узлов для вставки в
        /// документ.
        /// </summary>
        internal virtual void CreateValueShapes(NNodeList shapes, FormatValue formatValue, INServiceProvider serviceProvider)
        {
            foreach (var shape in CreateValueShapes(formatValue, serviceProvider, _ => UniqueId, _ => UniqueId, _ => title, _ => title))
                shapes.Add(shape);
        }

        /// <summary>
        /// Фигуры значений у выводов блока: над выводом, слева от входа и справа от выхода; до
        /// первого значения они скрыты. Делегаты дают блок и обозначение, к которым относится
        /// значение входа или выхода с данным номером.
        /// </summary>
        protected IEnumerable<ShapeValue> CreateValueShapes(FormatValue formatValue,
            INServiceProvider serviceProvider,
            Func<int, Guid> getInputElementId,
            Func<int, Guid> getOutputElementId,
            Func<int, string> getInputTitle,
            Func<int, string> getOutputTitle)
        {
            var boundsService = (ICalculateShapeBoundsService)serviceProvider.GetServiceOfType(typeof(ICalculateShapeBoundsService));
            var backgroundService = (IValueShapeBackgroundService)serviceProvider.GetServiceOfType(typeof(IValueShapeBackgroundService));
            int inputIndex = 0;
            int outputIndex = 0;
            foreach (var port in PortConnections.OrderBy(item => item.Id).ToList())
            {
                bool isInput = port.TypePort == PortType.Input;
                var location = port.Location;
                var rect = isInput
                    ? new NRectangleF(location.X - 10f, location.Y - 5f, 10f, 5f)
                    : new NRectangleF(location.X, location.Y - 5f, 10f, 5f);
                var shape = new ShapeValue(rect, Color.Blue, port.TypeLine?.DataType ?? VariableType.None, formatValue,
                    boundsService, backgroundService)
                {
                    ElementId = isInput ? getInputElementId(inputIndex) : getOutputElementId(outputIndex),
                    ElementTitle = isInput ? getInputTitle(inputIndex) : getOutputTitle(outputIndex),
                    AlignmentValue = isInput ? HorizontalAlignment.Right : HorizontalAlignment.Left,
                    Visible = false
                };
                if (isInput)
                {
                    InputsValueShapes.Add(shape);
                    inputIndex++;
                }
                else
                {
                    OutputValueShapes.Add(shape);
                    outputIndex++;
                }
                yield return shape;
            }
        }
    }
}
