using System;
using System.Globalization;
using Nevron.Diagram;
using Nevron.GraphicsCore;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Надпись с номером блока в порядке выполнения схемы.
    /// </summary>
    [Serializable]
    public sealed class ShapeOrderExecution : NTextShape
    {
        public ShapeOrderExecution(int executionOrder, NRectangleF bounds)
            : base(executionOrder.ToString(CultureInfo.CurrentCulture), bounds)
        {
            ExecutionOrder = executionOrder;
        }

        /// <summary>
        /// Номер блока в порядке выполнения.
        /// </summary>
        public int ExecutionOrder { get; }
    }
}
