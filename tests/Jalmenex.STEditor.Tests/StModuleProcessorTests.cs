/*
 * Runs the ST module processor over a logic processor that accepts every command and an event sink
 * that records what is published, then reads the events meant for the program. One test edits a
 * unit's text, then undoes and redoes the edit. The other test loads a function block whose
 * variable defaults use NOT and reads the defaults back from the created block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CommandProcessor;
using Jalmenex.STEditor.Infrastructure.Adapters;
using StParser;
using STContext.Messages;
using STContext.Messages.Commands;
using STContext.Messages.Events;
using Xunit;

namespace Jalmenex.STEditor.Tests
{
    public class StModuleProcessorTests
    {
        /// <summary>
        /// Keeps every published event in order; registering a handler throws
        /// NotSupportedException.
        /// </summary>
        private sealed class Events : IEventAggregator
        {
            public readonly List<Event> Published = new List<Event>();
            public void Publish(Event @event) => Published.Add(@event);
            public IDisposable RegisterHandler(IEventHandler handler) => throw new NotSupportedException();
        }

        private sealed class LogicProcessor : ICommandProcessor
        {
            /// <summary>
            /// Every command succeeds, so only the module's own handling is under test.
            /// </summary>
            public CommandResult Handle(Command command) => SuccessfulResult.Instance;
        }

        [Fact]
        public void EditUndoneAndRedone_ReachesTheProgramWithWhatCanBeUndoneAndRedone()
        {
            var events = new Events();
            var module = new StModuleProcessor(new LogicProcessor(), events);
            var id = Guid.NewGuid();
            const string code = "FUNCTION twice : UDINT;\nVAR_INPUT\n  a : UDINT;\nEND_VAR\n  twice := a * 2;\nEND_FUNCTION";
            module.Handle(new AddUnitsCommand(new[] { new UserSourceDocument(new SourceDocument(code, id.ToString()), id) },
                new UserSourceDocument[0])).ThrowIfCommandExecutedWithException();
            // The editor's view, which types into the document, is WPF and does not run under Mono.
            var editors = (EditorPresenterManager)typeof(StModuleProcessor)
                .GetField("_editors", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(module);
            // Replaces the only '2' in the source, the one in "a * 2", with 3.
            editors.GetEditorPresenter(id.ToString()).EditorText.Replace(code.IndexOf('2'), 1, "3");

            module.Handle(new UndoCommand(id)).ThrowIfCommandExecutedWithException();
            module.Handle(new RedoCommand(id)).ThrowIfCommandExecutedWithException();

            // Undo publishes the original source and redo publishes the edited one; since the list
            // holds exactly these two, the edit itself publishes no source change.
            Assert.Equal(new[] { code, code.Replace("a * 2", "a * 3") },
                events.Published.OfType<SourceCodeChangedEvent>().Select(item => item.Code));
            // After the undo nothing is left to undo but the edit can be redone; after the redo it
            // is the other way round.
            Assert.Equal(new[] { false, true }, events.Published.OfType<AvailabilityOfUndoChangedEvent>().Select(item => item.IsAvailable));
            Assert.Equal(new[] { true, false }, events.Published.OfType<AvailabilityOfRedoChangedEvent>().Select(item => item.IsAvailable));
        }

        [Fact]
        public void BlockVariableDefaultUnderNot_ReachesTheProgramInverted()
        {
            var events = new Events();
            var module = new StModuleProcessor(new LogicProcessor(), events);
            const string code = "FUNCTION_BLOCK flags\nVAR_OUTPUT\n  q : BOOL;\nEND_VAR\nVAR\n  off : BOOL := NOT TRUE;\n  mask : UDINT := NOT 5;\nEND_VAR\n  q := off;\nEND_FUNCTION_BLOCK";
            module.Handle(new InitializeProgramCommand(new UserSourceDocument[0], new UserSourceDocument[0],
                new[] { new SourceDocument(code, Guid.NewGuid().ToString()) }, new SourceDocument[0])).ThrowIfCommandExecutedWithException();

            var variables = events.Published.OfType<SystemFunctionBlockCreatedEvent>().Single().FunctionBlock.Variables;
            // NOT TRUE is stored as a 4-byte 0, and NOT 5 on the UDINT is stored as its bitwise
            // complement ~5.
            Assert.Equal(BitConverter.GetBytes(0), variables.Single(item => item.Name == "off").DefaultValue);
            Assert.Equal(BitConverter.GetBytes(~5), variables.Single(item => item.Name == "mask").DefaultValue);
        }
    }
}
