using System;
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Commands.ST
{
    /// <summary>
    /// Переключить редактор функций в режим симулятора.
    /// </summary>
    public sealed class SwitchFunctionToSimulationModeCommand : Command
    {
        /// <summary>
        /// Идентификатор функции.
        /// </summary>
        public Guid FunctionId { get; }

        /// <summary>
        /// The function id is stored without a check.
        /// </summary>
        public SwitchFunctionToSimulationModeCommand(Guid functionId)
        {
            FunctionId = functionId;
        }
    }
}
