using Jalmenex.Compiling;
using Jalmenex.ProgrammableRelay;
using Simulator;
using System;
using System.Collections;
using System.Linq;

#nullable enable

namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements
{
    /// <summary>
    /// Преобразовать массив из 32 булевых в массив булевых
    /// </summary>
    internal class ElementThatConvertBoolean32ArrayToBoolean : Element
    {
        private Element NextElement { get; }

        /// <summary>
        /// Количество бит в одном байте
        /// </summary>
        private const int BitsPerByte = 8;

        /// <summary>
        /// Индекс первой ячейки стека
        /// </summary>
        private const int TopCellIndex = 0;

        /// <summary>
        /// -1 marks "no length given"; the parameterless constructor leaves it so, and
        /// BuildToProgram would then loop zero times and emit counts derived from -1.
        /// </summary>
        private readonly int _arrayLength = -1;

        public ElementThatConvertBoolean32ArrayToBoolean()
        {
        }

        public ElementThatConvertBoolean32ArrayToBoolean(int arrayLength)
        {
            _arrayLength = arrayLength;
        }

        public ElementThatConvertBoolean32ArrayToBoolean(int arrayLength, Element nextElement) : this(arrayLength)
        {
            NextElement = nextElement;
        }

        protected override void BuildToProgram(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
        {
            // Stack cell size in bytes; elements are laid out at one byte per element, so a cell
            // holds stackCellSize elements.
            int stackCellSize = program.Stack.CellSize;

            // Результирующий массив может занимать больше одной ячейки стека
            int targetArrayStackCellsCount =
                StackCellsForArrayCalculator
                .Instance
                .GetStackCellsCount(VariableType.Boolean, _arrayLength, stackCellSize);

            // 1. Резервируем ячейки стека под результирующий массив
            ReserveCellsForResultArray();

            // Elements are walked from the last index down to zero, and each pass pushes two cells
            // and leaves the stack as deep as before, so the fixed cell indices stay valid across
            // passes.
            for (int i = _arrayLength - 1; i >= 0; i--)
            {
                // 2. Копируем на вершину стека промежуточную ячейку результата
                CopyIntermediateCalculationCellToTop(i);

                // 3. Копируем на вершину стека ячейку, содержащую элемент BOOL32 массива
                CopyStackCellWithElementToTop(i);

                // 4. Сдвигаем значение элемента на его позицию в промежуточной ячейке
                ShiftElementToItsPositionInIntermediateStackCell(i);

                // 5. Аккумулируем полученное значение в ячейке стека
                AccumulateIntermediateStackCellValue(i);
            }

            // 6. Копируем результирующие ячейки на их место в стеке
            CopyResultValuesToStackBottom();

            // 7. Сбрасываем ячейки исходного массива
            DropIntermediateStackCells();

            // 8. Устанавливаем номер следующей инструкции у ячеек результирующего массива
            SetConvertedArrayInstructionNumbers();

            // The local functions below share program, stackCellSize and
            // targetArrayStackCellsCount with the steps above.
            return;

            // 1. Резервируем ячейки стека под результирующий массив
            void ReserveCellsForResultArray()
            {
                // 1.1 Кладем в код количество ячеек, которые нам потребуются
                program.AddDataToCode(BitConverter.GetBytes((ushort)targetArrayStackCellsCount));

                // 1.2 Выделяем ячейки
                program.AddFunctionalBlockToCode(FB.StackPushN);
                // Methods.Blocks mirrors each emitted block on the compiler's stack model so that
                // later indices match the device stack.
                Methods.Blocks[FB.StackPushN].Invoke(program, targetArrayStackCellsCount);
            }

            // 2. Копируем на вершину стека промежуточную ячейку результата
            void CopyIntermediateCalculationCellToTop(int elementIndex)
            {
                // 2.1 Загружаем номер ячейки
                int sourceCellIndex = elementIndex / stackCellSize;
                // Cell indices go into the code as 16-bit values, so an index above 65535 is
                // truncated.
                program.AddDataToCode(BitConverter.GetBytes((ushort)sourceCellIndex));

                // 2.2 Загружаем указанную ячейку в вершину стека
                program.AddFunctionalBlockToCode(FB.StackPushRangeFromStack);
                Methods.Blocks[FB.StackPushRangeFromStack].Invoke(program, sourceCellIndex);
            }

            // 3. Копируем на вершину стека ячейку, содержащую элемент BOOL32 массива
            void CopyStackCellWithElementToTop(int elementIndex)
            {
                // 3.1 Загружаем номер ячейки
                int sourceCellIndex = elementIndex + targetArrayStackCellsCount + TopCellIndex + 1;
                // Skips past the reserved result cells and the one intermediate cell already
                // pushed in step 2, landing on the source element cell for this index.
                program.AddDataToCode(BitConverter.GetBytes((ushort)sourceCellIndex));

                // 3.2 Загружаем указанную ячейку в вершину стека
                program.AddFunctionalBlockToCode(FB.StackPushRangeFromStack);
                Methods.Blocks[FB.StackPushRangeFromStack].Invoke(program, sourceCellIndex);
            }

            // 4. Сдвигаем значение элемента на его позицию в промежуточной ячейке
            void ShiftElementToItsPositionInIntermediateStackCell(int elementIndex)
            {
                // 4.1 Загружаем, на сколько бит нужно сдвинуть элемент
                int elementPositionInBits = elementIndex % stackCellSize * BitsPerByte;
                // Byte 0 of a cell needs no shift, so no shift block is emitted for it.
                if (elementPositionInBits <= 0) return;

                byte[] shiftValue = BitConverter.GetBytes(elementPositionInBits);
                program.AddConstantBlockToCode(shiftValue);
                Methods.Blocks[FB.LoadConstant].Invoke(program, shiftValue);

                // 4.2 Сдвигаем значение влево,
                // т.е. - 0000-0000-0000-0001 (Binary) становится 0001-0000-0000-0000 (Binary)
                Methods.Blocks[FB.ShiftLeft].Invoke(program, null);
                // Here the stack model is updated before the block is added to code, the reverse
                // of the other steps; both happen, so the order does not change the emitted code.
                program.AddFunctionalBlockToCode(FB.ShiftLeft);
            }

            // 5. Аккумулируем полученное значение в ячейке стека
            void AccumulateIntermediateStackCellValue(int elementIndex)
            {
                // 5.1 Объединяем значение на вершине стека с промежуточной ячейкой
                program.AddFunctionalBlockToCode(FB.StackPopAndFill);
                Methods.Blocks[FB.StackPopAndFill].Invoke(program);

                // 5.2 Выталкиваем вершину стека в ячейку, служащую для аккумулирования результата вычислений
                int destCellIndex = (elementIndex / stackCellSize) + 1;
                program.AddDataToCode(BitConverter.GetBytes((ushort)destCellIndex));
                program.AddFunctionalBlockToCode(FB.StackPopToStackCell);
                Methods.Blocks[FB.StackPopToStackCell].Invoke(program, destCellIndex);
            }

            // 6. Копируем результирующие ячейки на их место в стеке
            void CopyResultValuesToStackBottom()
            {
                // Moves the packed result from the top to index _arrayLength, so it lands beneath
                // the source cells, which are dropped next.
                CopyStackCells(0, _arrayLength, targetArrayStackCellsCount);
            }

            void CopyStackCells(int sourceCellIndex, int destCellIndex, int cellsCount)
            {
                StackToStackBuilder.Build(program, sourceCellIndex, destCellIndex, cellsCount,
                    program.Generator.DeviceDescription.Architecture.InstructionSize);

                Methods.Blocks[FB.StackOverload].Invoke(program, sourceCellIndex, destCellIndex, cellsCount);
            }

            // 7. Сбрасываем ячейки исходного массива
            void DropIntermediateStackCells()
            {
                // 7.1 Кладем в код количество ячеек, которые нужно сбросить
                program.AddDataToCode(BitConverter.GetBytes((ushort)_arrayLength));

                // 7.2 Сбрасываем ячейки
                program.AddFunctionalBlockToCode(FB.StackPopN);
                Methods.Blocks[FB.StackPopN].Invoke(program, _arrayLength);
            }

            // 8. Устанавливаем номер следующей инструкции у ячеек результирующего массива
            void SetConvertedArrayInstructionNumbers()
            {
                // Every result cell is tagged with the instruction count reached once the
                // conversion code has been emitted.
                long nextInstructionNumber = program.CurrentInstructionCount;
                foreach (StackCell stackCell in program
                                               .GetStackCells()
                                               .Take(targetArrayStackCellsCount))
                {
                    stackCell.NextInstructionNumber = nextInstructionNumber;
                }
            }
        }

        protected override IEnumerable GetLinkedElementsForAnalise(DataCompiler data, PortConnection outputPort)
        {
            if (NextElement != null)
            {
                yield return NextElement;
            }
        }

        public override string ToString()
        {
            return $"Convert from Boolean32[{_arrayLength}] to Boolean[{_arrayLength}]";
        }
    }
}
