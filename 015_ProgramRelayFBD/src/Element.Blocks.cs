using System;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD
{
    public abstract partial class Element
    {
        /// <summary>
        /// Кладёт в программу постоянное значение - уставку блока, которая не подаётся на вход
        /// линией.
        /// </summary>
        protected static void BuildConstant(ProgramCode program, int value)
        {
            var bytes = BitConverter.GetBytes(value);
            program.AddConstantBlockToCode(bytes);
            program.AddFunctionalBlockToCode(FB.LoadConstant);
            Simulator.Methods.Blocks[FB.LoadConstant].Invoke(program, bytes);
        }
    }
}
