using System;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD
{
    public abstract partial class Element
    {
        /// <summary>
        /// Макрос, в схеме которого стоит блок; null - блок стоит в схеме проекта.
        /// </summary>
        [NonSerialized]
        private Element _parent;

        public Element Parent
        {
            get => _parent;
            set => _parent = value;
        }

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
