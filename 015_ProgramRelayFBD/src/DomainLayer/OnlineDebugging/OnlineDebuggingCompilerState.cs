/*
 * Generates online-debug commands while a program is compiled, and collects view updates for the
 * debugger. Each element gets input debug commands, then its own build, then output debug
 * commands. Output-loaded events raised during the build become queued visibility changes, and
 * visible pins also get stack reading commands. Queued view actions are held until
 * HandleFinishBuilding passes the whole batch to the update-view command on the synchronization
 * context captured at construction.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using DomainTemplates;
using Jalmenex.ProgrammableRelay;
using Jalmenex.Compiling;
using Jalmenex.Compiling.OnlineDebugging;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.DomainLayer.Simulation;
using ProgramRelayFBD.DomainLayer.ST.Events;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging
{
    internal sealed class OnlineDebuggingCompilerState : ICompilerState, ISynchronizationContext
    {
        private readonly ICollectProgramCommand _programCommandCollection;
        private readonly ICommand<List<Action>> _updateViewCommand;       

        private readonly IVisibleElementSpecification _visibleElementSpecification;
        private readonly ISpecification<IOnlineDebugPinShape> _arrayShapeSpecification;

        private readonly SynchronizationContext _syncContext;
        private List<Action> _postActions;

        private readonly DebugValueRepository _debugValueRepository;

        public OnlineDebuggingCompilerState(
            ICollectProgramCommand programCommandCollection,
            DebugValueRepository debugValueRepository,
            ICommand<List<Action>> updateViewCommand,
            IVisibleElementSpecification visibleElementSpecification,
            ISpecification<IOnlineDebugPinShape> arrayShapeSpecification
        )
        {
            _programCommandCollection = programCommandCollection;    
            _debugValueRepository = debugValueRepository;
            _updateViewCommand = updateViewCommand;
            _visibleElementSpecification = visibleElementSpecification;
            _arrayShapeSpecification = arrayShapeSpecification ?? throw new ArgumentNullException(nameof(arrayShapeSpecification));           
            // This object must be constructed on a thread that has a current
            // SynchronizationContext, or construction fails; every queued view batch later runs on
            // that captured context.
            _syncContext = SynchronizationContext.Current ?? throw new InvalidOperationException();
            _postActions = new List<Action>();
            _debugValueRepository = debugValueRepository;
        }

        public void HandleStartBuilding()
        {
        }

        public void HandleBuildElement(IBuildingElement element, ProgramCode program, ICompiler compiler)
        {
            // Every element built through this state must also be an IDebuggingElement, otherwise
            // the build stops with InvalidOperationException.
            var debuggingElement = element as IDebuggingElement ?? throw new InvalidOperationException();

            // Input commands come from a snapshot taken before the element emits its code, and
            // output commands below use a snapshot taken after, so each side sees the program as
            // it stands at that point.
            _programCommandCollection.AddUserProgramCommands(CreateInputDebugCommands(debuggingElement, program.GetSnapshot()));

            // The using block limits the handler registration to this element's Build call, so
            // output-loaded events are tied to the element currently being built.
            using (DomainEvents.RegisterHandler<FunctionBlockOutputLoadedEvent>(ev =>
                HandleFunctionBlockOutputLoadedEvent(ev.InstructionNumber, ev.PinShape)))
            {
                element.Build(program, compiler, this);
            }

            _programCommandCollection.AddUserProgramCommands(CreateOutputDebugCommands(debuggingElement, program.GetSnapshot()));
        }

        public void HandleFinishBuilding()
        {
            // The exchange detaches the batch before posting, so actions queued after this point
            // go into the next batch rather than the one already handed to the view.
            var postedActions = Interlocked.Exchange(ref _postActions, new List<Action>());

            _syncContext.Post(_ =>
            {
                _updateViewCommand.Execute(postedActions);
            }, default);
        }

        public void Post(Action action)
        {
            _postActions.Add(action);
        }

        private IEnumerable<IUserProgramCommand> CreateInputDebugCommands(IDebuggingElement element, ProgramSnapshot programSnapshot)
        {
            return element.CreateInputDebugCommands(
                programSnapshot,
                _visibleElementSpecification,
                _arrayShapeSpecification,
                _debugValueRepository,
                this
            );
        }

        private IEnumerable<IUserProgramCommand> CreateOutputDebugCommands(IDebuggingElement element, ProgramSnapshot programSnapshot)
        {
            return element.CreateOutputDebugCommands(
                programSnapshot,
                _visibleElementSpecification,
                _arrayShapeSpecification,
                _debugValueRepository,
                this
            );
        }

        private void HandleFunctionBlockOutputLoadedEvent(long instructionNumber, ShapeValue pinShape)
        {
            // A pin counts as visible only when it passes the visibility specification and is not
            // array-shaped; an array pin, for example, is hidden here and gets no reading command.
            var isVisible = _visibleElementSpecification.IsSatisfied(pinShape) && !_arrayShapeSpecification.IsSatisfied(pinShape);
            Post(() =>
            {
                pinShape.Visible = isVisible;
            });
            if (!isVisible)
                return;
            _programCommandCollection.AddUserProgramCommands(CreateStackReadingCommands(instructionNumber, pinShape));
        }

        private IEnumerable<ProgramStackReadingCommand> CreateStackReadingCommands(long instructionNumber, ShapeValue pinShape)
        {
            yield return new ProgramStackReadingCommand(instructionNumber, pinShape);
        }
    }
}
