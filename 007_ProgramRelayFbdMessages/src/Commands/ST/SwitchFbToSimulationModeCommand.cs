using System;
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Commands.ST
{
    /// <summary>
    /// Переключить редактор функциональных блоков в режим симулятора.
    /// </summary>
    public sealed class SwitchFbToSimulationModeCommand : Command
    {
        /// <summary>
        /// Идентификатор функционального блока.
        /// </summary>
        public Guid FunctionBlockId { get; }

        /// <summary>
        /// The function block id is stored without a check.
        /// </summary>
        public SwitchFbToSimulationModeCommand(Guid functionBlockId)
        {
            FunctionBlockId = functionBlockId;
        }
    }
}
