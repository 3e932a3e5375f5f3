/*
 * Stands in for a command processor by answering function-editor commands with canned results.
 * Each CreateFunctionCommand records a new id, and CompileAllFunctionsCommand returns one compiled
 * entry per recorded id, so functions must be created first for the compile output to be
 * non-empty. Analyze and remove commands always succeed, and any other command type throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommandProcessor;
using STContext.Messages;
using STContext.Messages.Commands;
using STContext.Messages.CommandResults;

namespace ProgramRelayFBD.InfrastructureLayer.Details.DI_Inject_Modules
{
    internal sealed class StModuleProcessorFake : BaseCommandProcessor
    {
        public StModuleProcessorFake() : base(null)
        {
        }

        /// <summary>
        /// Ids are only added; RemoveFunctionCommand does not take them out, so removed functions
        /// still appear in compile results.
        /// </summary>
        private readonly List<Guid> _functionIds = new List<Guid>();

        protected override CommandResult HandleCommand(CommandProcessor.Command command)
        {
            switch (command)
            {
                case CreateFunctionCommand _:
                    return HandleCreateFunctionCommand();

                case AnalizeFunctionCommand analizeFunctionCommand:
                    return HandleAnalizeFunctionCommand(analizeFunctionCommand);

                case SimulateFunctionCommand simulateFunctionCommand:
                    return HandleSimulateFunctionCommand(simulateFunctionCommand);

                case RemoveFunctionCommand _:
                    return SuccessfulResult.Instance;

                case CompileAllFunctionsCommand _:
                    return HandleCompileAllFunctionsCommand();
            }

            throw new InvalidOperationException();
        }

        private CommandResult HandleCompileAllFunctionsCommand()
        {
            // Every id gets the same fixed 30-byte code array and the same two trailing values, 1
            // and 0.
            return new CompileAllFunctionsResult(
                _functionIds.Select(item => new CompiledFunction(item, new byte[] { 0b0000_0000, 0b0000_0001, 0b0000_0010, 0b0000_0011, 0b0000_0100, 0b0000_0101, 0b0000_0110, 0b0000_0111, 0b0000_1000, 0b0000_1001, 0b0000_0000, 0b0000_0001, 0b0000_0010, 0b0000_0011, 0b0000_0100, 0b0000_0101, 0b0000_0110, 0b0000_0111, 0b0000_1000, 0b0000_1001, 0b0000_0000, 0b0000_0001, 0b0000_0010, 0b0000_0011, 0b0000_0100, 0b0000_0101, 0b0000_0110, 0b0000_0111, 0b0000_1000, 0b0000_1001 }, 0b0000_0001, 0b0000_0000)));
        }

        private static CommandResult HandleSimulateFunctionCommand(SimulateFunctionCommand command)
        {
            // The result echoes the requested function id with a fixed four-byte value.
            return new SimulateFunctionResult(command.FunctionId, new byte[] { 0b0000_0001, 0b0000_0000, 0, 0 });
        }

        private CommandResult HandleAnalizeFunctionCommand(AnalizeFunctionCommand command)
        {
            return SuccessfulResult.Instance;
        }

        private CommandResult HandleCreateFunctionCommand()
        {
            var id = Guid.NewGuid();
            _functionIds.Add(id);
            // The function has one Bool input named Input and a Bool output; creating the WPF
            // TextBox means this must run on an STA thread.
            return new CreateFunctionResult(
                        new Function(id,
                        new Input[]
                        {
                             new Input(DataType.Bool, "Input")
                        },
                        new Output(DataType.Bool),
                        "Function", string.Empty),
                        new System.Windows.Controls.TextBox());
        }
    }
}
