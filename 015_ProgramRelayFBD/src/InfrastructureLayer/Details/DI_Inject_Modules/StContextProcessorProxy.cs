/*
 * Passes structured-text commands to a command processor loaded with MEF from the ST module
 * folder, and composes it on first use. LogicCommandProcessor must be set before the first Handle
 * call, because it is exported with the event aggregator under the contract name STModule. Reset
 * disposes the container and drops the processor, so the next Handle composes again.
 */
using System;
using Simulator;
using CommandProcessor;
using ProgramRelayFBD.DomainLayer;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition;
using Jalmenex.ExternalInterfaces;
using TransportLevel;
using Jalmenex.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD.InfrastructureLayer.Details.DI_Inject_Modules
{
    public sealed class StContextProcessorProxy : ICommandProcessor
    {
        private const string ContractName = "STModule";
        [Import]
        private Lazy<ICommandProcessor> _stContextProcessor;

        private readonly IEventAggregator _eventAggregator;
        private IDisposable _compositionContainer;

        public StContextProcessorProxy(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
        }

        internal ICommandProcessor LogicCommandProcessor { get; set; }

        public void Reset()
        {
            _compositionContainer?.Dispose();
            // Clearing the field makes the next GetCommandProcessor build a new container.
            _stContextProcessor = null;
        }
        public CommandResult Handle(Command command)
        {
            return GetCommandProcessor().Handle(command);
        }
        /// <summary>
        /// After a successful composition the Lazy's value is reused. ComposeParts fills
        /// _stContextProcessor through its [Import], and composition throws when no part satisfies
        /// that import.
        /// </summary>
        private ICommandProcessor GetCommandProcessor()
        {
            if (_stContextProcessor != null)
                return _stContextProcessor.Value;

            var container = new CompositionContainer(new AggregateCatalog
            {
                Catalogs = { new DirectoryCatalog(JalmenexLogicFolderPath.STModulePath) },
            });

            // Exported before composing, so that parts in the plug-in folder can import the logic
            // processor and the aggregator under the contract name.
            AttributedModelServices.ComposeExportedValue(container, ContractName, LogicCommandProcessor ?? throw new InvalidOperationException());
            AttributedModelServices.ComposeExportedValue(container, ContractName, _eventAggregator);
            AttributedModelServices.ComposeParts(container, this);
            // The container is stored only so that Reset can dispose it.
            _compositionContainer = container;

            var commandProcessor = _stContextProcessor?.Value;
            // A null value from the Lazy is an error, not a processor that does nothing.
            if (commandProcessor is null)
                throw new InvalidOperationException();

            return commandProcessor;
        }
    }
}
