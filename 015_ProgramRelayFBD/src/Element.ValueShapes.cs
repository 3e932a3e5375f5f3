using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Nevron.Dom;
using Nevron.GraphicsCore;
using DomainTemplates;
using Jalmenex.Compiling;
using Jalmenex.Compiling.OnlineDebugging;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.OnlineDebugging;
using ProgramRelayFBD.DomainLayer.Simulation;

namespace ProgramRelayFBD
{
    public abstract partial class Element : IDebuggingElement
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
                var type = port.TypeLine?.DataType ?? VariableType.None;
                // Вывод логического блока без типа несёт логическое значение.
                if (type == VariableType.None && this is ElementLogic)
                    type = VariableType.Bool;
                var shape = new ShapeValue(rect, Color.Blue, type, formatValue,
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

        #region Отладка

        /// <summary>
        /// Команды отладки входов блока; их значения лежат на стеке до выполнения блока, значение
        /// последнего входа - на вершине.
        /// </summary>
        public virtual IEnumerable<IUserProgramCommand> CreateInputDebugCommands(ProgramSnapshot programSnapshot,
            IVisibleElementSpecification specification,
            ISpecification<IOnlineDebugPinShape> arrayShapeSpecification,
            DebugValueRepository debugValueRepository,
            ISynchronizationContext syncContext)
        {
            var shapes = InputsValueShapes.ToList();
            return shapes.SelectMany((shape, index) => CreatePinDebugCommands(shape, shapes.Count - 1 - index,
                programSnapshot, specification, arrayShapeSpecification, debugValueRepository, syncContext)).ToList();
        }

        /// <summary>
        /// Команды отладки выходов блока; их значения лежат на стеке после выполнения блока,
        /// значение последнего выхода - на вершине.
        /// </summary>
        public virtual IEnumerable<IUserProgramCommand> CreateOutputDebugCommands(ProgramSnapshot programSnapshot,
            IVisibleElementSpecification specification,
            ISpecification<IOnlineDebugPinShape> arrayShapeSpecification,
            DebugValueRepository debugValueRepository,
            ISynchronizationContext syncContext)
        {
            var shapes = OutputValueShapes.Take(GetOutputCount()).ToList();
            return shapes.SelectMany((shape, index) => CreatePinDebugCommands(shape, shapes.Count - 1 - index,
                programSnapshot, specification, arrayShapeSpecification, debugValueRepository, syncContext)).ToList();
        }

        /// <summary>
        /// Число выходов блока, значения которых остаются на стеке.
        /// </summary>
        protected virtual int GetOutputCount()
        {
            return PortConnections.Count(port => port.TypePort == PortType.Output);
        }

        private IEnumerable<IUserProgramCommand> CreatePinDebugCommands(ShapeValue shape, int stackCellIndex,
            ProgramSnapshot programSnapshot,
            IVisibleElementSpecification specification,
            ISpecification<IOnlineDebugPinShape> arrayShapeSpecification,
            DebugValueRepository debugValueRepository,
            ISynchronizationContext syncContext)
        {
            if (stackCellIndex >= programSnapshot.StackCells.Count)
                yield break;

            var nextInstruction = programSnapshot.StackCells[stackCellIndex].NextInstructionNumber;
            if (arrayShapeSpecification.IsSatisfied(shape))
            {
                // Значения массива читают и пишут команды массивов, здесь фигура узнаёт только своё
                // место на стеке.
                bool isArrayVisible = specification.IsSatisfied(shape);
                syncContext.Post(() => SetValueShapeVisible(shape, isArrayVisible));
                if (shape is ArrayShape arrayShape)
                {
                    arrayShape.UpdateStackByteOffsetFromTop(stackCellIndex * 4);
                    if (nextInstruction > 0)
                        arrayShape.UpdateNextInstructionNumber(nextInstruction);
                }
                yield break;
            }

            var writingCommands = CreateWritingCommands(shape, nextInstruction, debugValueRepository, arrayShapeSpecification).ToList();
            if (!writingCommands.OfType<ProgramStackFixWritingCommand>().Any())
            {
                bool isVisible = specification.IsSatisfied(shape);
                syncContext.Post(() => SetValueShapeVisible(shape, isVisible));
                if (isVisible)
                    yield return CreateStackReadingDebuggingCommand(shape, nextInstruction);
            }

            foreach (var command in writingCommands)
                yield return command;
        }

        /// <summary>
        /// Команды записи значения, которое пользователь задал фигуре вывода: закреплённое
        /// значение пишется при каждом проходе программы, разовое - один раз.
        /// </summary>
        protected IEnumerable<IUserProgramCommand> CreateWritingCommands(ShapeValue shape, long nextInstruction,
            DebugValueRepository debugValueRepository, ISpecification<IOnlineDebugPinShape> arrayShapeSpecification)
        {
            if (arrayShapeSpecification.IsSatisfied(shape))
                yield break;

            var debugValue = debugValueRepository.GetByPinShape(shape);
            if (debugValue == null)
                yield break;

            if (debugValue.Fixed)
            {
                yield return new ProgramStackFixWritingCommand(nextInstruction, debugValue.StackCellIndex, debugValue.Value, shape);
                yield break;
            }

            debugValueRepository.RemoveValue(shape);
            yield return new ProgramStackSingleWritingCommand(nextInstruction, debugValue.StackCellIndex, debugValue.Value, shape);
        }

        /// <summary>
        /// Команда чтения значения вывода со стека программы.
        /// </summary>
        protected IUserProgramCommand CreateStackReadingDebuggingCommand(ShapeValue shape, long nextInstruction)
        {
            return new ProgramStackReadingCommand(nextInstruction, shape);
        }

        /// <summary>
        /// Показывает или прячет фигуру значения вывода.
        /// </summary>
        protected static void SetValueShapeVisible(ShapeValue shape, bool isVisible)
        {
            shape.Visible = isVisible;
        }

        #endregion
    }
}
