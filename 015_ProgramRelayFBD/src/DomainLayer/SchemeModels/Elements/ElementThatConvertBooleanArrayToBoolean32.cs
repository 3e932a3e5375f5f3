/*
 * Emits program code that unpacks a Boolean array, whose elements sit one per byte inside shared
 * stack cells, into a Boolean32 array with one stack cell per element. BuildToProgram brings the
 * source array to the stack top when cells lie before it, reserves _arrayLength result cells and
 * copies the source cells above them. For each index it then copies the holding cell up, shifts
 * the element's byte down, masks the low bit and pops the value into its result cell. It then
 * drops the working cells, moves cells back when the array was not on top, and stamps the result
 * cells with the next instruction number. Each step both appends code to the ProgramCode and
 * invokes the matching Methods.Blocks entry with the same arguments.
 */
using Jalmenex.Compiling;
using Jalmenex.ProgrammableRelay;
using Simulator;
using System;
using System.Linq;

#nullable enable

namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements
{
    /// <summary>
    /// Преобразовать массив булевых в массив из 32 булевых
    /// </summary>
    internal sealed class ElementThatConvertBooleanArrayToBoolean32 : Element
    {
        /// <summary>
        /// Количество бит в одном байте
        /// </summary>
        private const int BitsPerByte = 8;

        /// <summary>
        /// Индекс первой ячейки стека
        /// </summary>
        private const int TopCellIndex = 0;

        /// <summary>
        /// Number of Boolean elements, and so the number of result cells reserved, one per element;
        /// both fields stay -1 when the parameterless constructor is used.
        /// </summary>
        private readonly int _arrayLength = -1;
        /// <summary>
        /// Stack cells lying above the source array; zero selects the short path that skips
        /// relocation before and after the loop.
        /// </summary>
        private readonly int _stackCellsBeforeArrayCount = -1;

        public ElementThatConvertBooleanArrayToBoolean32()
        {
        }

        public ElementThatConvertBooleanArrayToBoolean32(int arrayLength, int stackCellsBeforeArrayCount)
        {
            _arrayLength = arrayLength;
            _stackCellsBeforeArrayCount = stackCellsBeforeArrayCount;
        }

        protected override void BuildToProgram(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
        {
            int stackCellSize = program.Stack.CellSize;

            // Boolean массив может занимать больше одной ячейки стека
            int arrayStackCellsCount =
                StackCellsForArrayCalculator.Instance.GetStackCellsCount(VariableType.Boolean,
                                                                         _arrayLength,
                                                                         stackCellSize);

            if (!WasArrayOnStackTop())
            {
                AddArrayToStackTop();
            }

            // 2. Создаем Boolean32 массив длиной _arrayLength
            ReserveStackCellsForBoolean32Array();

            // 3. Копируем массив на вершину стека
            CopyArrayToStackTop();

            // 4. Выделяем из стека элемент BOOL массива в стековую ячейку
            for (int i = _arrayLength - 1; i >= 0; i--)
            {
                // 4.1 Копируем на вершину стека ячейку, содержащую значение BOOL массива
                CopyStackCellWithElementToTop(i);

                // 4.2 Из ячейки стека, расположенной наверху, выбираем значение BOOL массива
                SelectArrayElementFromStackCellValue(i);

                // 4.3 Копируем значение в правильную ячейку Boolean32 массива
                CopyArrayElementValueToProperStackCell(i);
            }

            // 5. Сбрасываем ячейки стека с копией исходного массива
            DropIntermediateCalculationStackCells(arrayStackCellsCount);

            if (WasArrayOnStackTop())
            {
                // Если исходный массив был на вершине стека, преобразование завершено
                SetConvertedArrayInstructionNumbers();
                return;
            }

            // 6. Возвращаем на вершину стека ячейки, которые были до массива
            CopyStackCellsThatWereBeforeArrayToStackTop();

            // 7. Переносим ячейки с вершины стека на место исходного массива
            CopyTopStackCellsToCellsThatWereAfterArray();

            // 8. Сбрасываем промежуточные ячейки стека
            DropIntermediateCalculationStackCells(arrayStackCellsCount + _stackCellsBeforeArrayCount);

            // 9. Устанавливаем номер следующей инструкции у ячеек результирующего массива
            SetConvertedArrayInstructionNumbers();

            return;

            // Only an exact zero counts as on top, and this one test chooses both the initial
            // relocation and the early exit after the loop.
            bool WasArrayOnStackTop() => _stackCellsBeforeArrayCount == 0;

            void AddArrayToStackTop()
            {
                // 1. Если массив лежал не на вершине стека, его нужно скопировать на вершину
                ElementMultiPush arrayElement = new ElementMultiPush(arrayStackCellsCount);
                arrayElement.Build(program, compiler, context);

                // The source index adds the cells just pushed to the cells before the array; e.g.
                // 2 cells before and a 1-cell array give source index 3.
                int targetCellIndex = _stackCellsBeforeArrayCount + arrayStackCellsCount;
                CopyStackCells(targetCellIndex, TopCellIndex, arrayStackCellsCount);
            }

            void ReserveStackCellsForBoolean32Array()
            {
                // Pushes _arrayLength cells rather than arrayStackCellsCount, because every
                // element gets a whole cell of its own.
                ElementMultiPush result = new ElementMultiPush(_arrayLength);
                result.Build(program, compiler, context);
            }

            void CopyArrayToStackTop()
            {
                // The source array now lies below the _arrayLength result cells, hence source
                // index _arrayLength.
                CopyStackCells(_arrayLength, TopCellIndex, arrayStackCellsCount);
            }

            void CopyStackCellWithElementToTop(int elementIndex)
            {
                // 1.1 Загружаем номер ячейки
                int sourceCellIndex = elementIndex / stackCellSize;
                // Element i is read from cell i / stackCellSize, so with 4-byte cells element 6
                // comes from cell 1; cell numbers are emitted as two-byte ushort values, so they
                // must stay below 65536.
                program.AddDataToCode(BitConverter.GetBytes((ushort)sourceCellIndex));

                // 1.2 Загружаем указанную ячейку в вершину стека
                program.AddFunctionalBlockToCode(FB.StackPushRangeFromStack);
                Methods.Blocks[FB.StackPushRangeFromStack].Invoke(program, sourceCellIndex);
            }

            void SelectArrayElementFromStackCellValue(int elementIndex)
            {
                // 2.1 Сдвигаем значение вправо на позицию элемента
                int elementBitPositionInStackCell = elementIndex % stackCellSize * BitsPerByte;
                // The bit offset is the element's byte index within its cell times 8; element 6
                // with 4-byte cells gives (6 % 4) * 8 = 16, while offset 0, the first byte of a
                // cell, emits no constant and no shift.
                if (elementBitPositionInStackCell > 0)
                {
                    byte[] shiftValue = BitConverter.GetBytes(elementBitPositionInStackCell);
                    program.AddConstantBlockToCode(shiftValue);
                    Methods.Blocks[FB.LoadConstant].Invoke(program, shiftValue);

                    // The right shift is built through an ElementSHIFT after the shift-amount
                    // constant has been loaded.
                    ElementSHIFT shiftElement = new ElementSHIFT("SHR", FB.ShiftRight);
                    shiftElement.Build(program, compiler, context);
                }

                // 2.2 Оставляем только младший бит
                Methods.Blocks[FB.And1].Invoke(program, null);
                program.AddFunctionalBlockToCode(FB.And1);
            }

            void CopyArrayElementValueToProperStackCell(int elementIndex)
            {
                // The +1 skips the extracted value still on top and arrayStackCellsCount skips the
                // source copy, reaching result cell i; e.g. i = 6 with a 2-cell copy pops to index
                // 9.
                int destCellIndex = elementIndex + arrayStackCellsCount + TopCellIndex + 1;
                program.AddDataToCode(BitConverter.GetBytes((ushort)destCellIndex));
                program.AddFunctionalBlockToCode(FB.StackPopToStackCell);
                Methods.Blocks[FB.StackPopToStackCell].Invoke(program, destCellIndex);
            }

            // Used twice: after the loop it drops only the working copy, and at the end it drops
            // the copy plus the relocated leading cells.
            void DropIntermediateCalculationStackCells(int cellsCount)
            {
                ElementMultiDrop arrayElement = new ElementMultiDrop(cellsCount);
                arrayElement.Build(program, compiler, context);
            }

            void CopyStackCellsThatWereBeforeArrayToStackTop()
            {
                ElementMultiPush stackCells = new ElementMultiPush(_stackCellsBeforeArrayCount);
                stackCells.Build(program, compiler, context);

                // The source index counts past the freshly pushed leading cells and the
                // _arrayLength result cells.
                int sourceCellIndex = _stackCellsBeforeArrayCount + _arrayLength;
                CopyStackCells(sourceCellIndex, TopCellIndex, _stackCellsBeforeArrayCount);
            }

            void CopyTopStackCellsToCellsThatWereAfterArray()
            {
                // With 2 cells before, 8 elements and a 2-cell source array, 10 cells are copied
                // from index 0 to index 4, and step 8 then drops 4 cells.
                int destCellIndex = arrayStackCellsCount + _stackCellsBeforeArrayCount;
                int cellsCount = _stackCellsBeforeArrayCount + _arrayLength;
                CopyStackCells(0, destCellIndex, cellsCount);
            }

            void CopyStackCells(int sourceCellIndex, int destCellIndex, int cellsCount)
            {
                StackToStackBuilder.Build(program,
                                          sourceCellIndex,
                                          destCellIndex,
                                          cellsCount,
                                          program.Generator.DeviceDescription.Architecture.InstructionSize);

                Methods.Blocks[FB.StackOverload].Invoke(program, sourceCellIndex, destCellIndex, cellsCount);
            }

            void SetConvertedArrayInstructionNumbers()
            {
                // Every result cell receives the instruction count reached after all the code
                // above, so this step has to run last.
                long nextInstructionNumber = program.CurrentInstructionCount;
                // Skip and Take select the _arrayLength cells that follow the preserved leading
                // cells; on the short path Skip(0) starts at the top.
                foreach (StackCell stackCell in program
                                               .GetStackCells()
                                               .Skip(_stackCellsBeforeArrayCount)
                                               .Take(_arrayLength))
                {
                    stackCell.NextInstructionNumber = nextInstructionNumber;
                }
            }
        }

        public override string ToString()
            => $"Convert from Boolean[{_arrayLength}] to Boolean32[{_arrayLength}]";
    }
}
