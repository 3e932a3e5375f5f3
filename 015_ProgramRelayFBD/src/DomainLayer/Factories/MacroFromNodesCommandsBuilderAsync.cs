/*
 * Extension methods that let steps on a MacroFromNodesCommandsBuilder be chained as tasks. AsAsync
 * starts a chain from a ready builder. The first two RunAsync overloads await the previous step
 * and apply a next async or sync step. The third overload ends the chain by producing the
 * collection of replace commands. Each await goes through TaskExtensions.WithAggregatedExceptions.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Jalmenex.General;
using ProgramRelayFBD.DomainLayer.Interfaces;

namespace ProgramRelayFBD.DomainLayer.Factories
{
    public static class MacroFromNodesCommandsBuilderAsync
    {
        public static async Task<MacroFromNodesCommandsBuilder> RunAsync(
            this Task<MacroFromNodesCommandsBuilder> task,
            Func<MacroFromNodesCommandsBuilder, Task<MacroFromNodesCommandsBuilder>> asyncCommand)
        {
            var builder = await TaskExtensions.WithAggregatedExceptions(task);
            return await TaskExtensions.WithAggregatedExceptions(asyncCommand(builder));
        }

        public static async Task<MacroFromNodesCommandsBuilder> RunAsync(
            this Task<MacroFromNodesCommandsBuilder> task,
            Func<MacroFromNodesCommandsBuilder, MacroFromNodesCommandsBuilder> command)
        {
            var builder = await TaskExtensions.WithAggregatedExceptions(task);
            // The synchronous step runs directly on the awaited builder; an exception it throws
            // faults the returned task.
            return command(builder);
        }

        public static async Task<ICollection<IReplaceLogicWithMacroCommand>> RunAsync(
            this Task<MacroFromNodesCommandsBuilder> task,
            Func<MacroFromNodesCommandsBuilder, Task<ICollection<IReplaceLogicWithMacroCommand>>> command)
        {
            var builder = await TaskExtensions.WithAggregatedExceptions(task);
            return await TaskExtensions.WithAggregatedExceptions(command(builder));
        }

        public static Task<MacroFromNodesCommandsBuilder> AsAsync(this MacroFromNodesCommandsBuilder builder)
            => Task.FromResult(builder);
    }
}
