using System;
using System.Linq;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer
{
    /// <summary>
    /// Код копирования ячеек стека программы в другие ячейки стека: номер первой ячейки
    /// источника, номер первой ячейки назначения и число ячеек, каждое словом команды устройства
    /// (не короче двух байт), затем команда копирования. Ячейки считаются от вершины стека.
    /// </summary>
    internal static class StackToStackBuilder
    {
        public static void Build(ProgramCode program, int sourceCellIndex, int destCellIndex, int cellsCount, int instructionSize)
        {
            int operandSize = Math.Max(sizeof(ushort), instructionSize);
            foreach (int operand in new[] { sourceCellIndex, destCellIndex, cellsCount })
            {
                program.AddDataToCode(BitConverter.GetBytes(operand).Take(operandSize).ToArray());
            }

            program.AddFunctionalBlockToCode(FB.Copy);
        }
    }
}
