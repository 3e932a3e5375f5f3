using Ninject.Modules;
using ExternalInterfaces.ProgrammableRelay;
using JalmenexLogic.ViewModel.Common.Interfaces;
using JalmenexLogic.Miscellaneous.ExtensionMethods;
using Ninject.Parameters;
using Microsoft.Extensions.Options;
using Ninject;
using System.ComponentModel.Design;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Services;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.DomainLayer.ExternalInterfaces;
using ProgramRelayFBD.InfrastructureLayer.Details.Factories;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Mapper;
using ProgramRelayFBD.InfrastructureLayer.Details;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Reader;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Communication;
using ProgramRelayFBD.ApplicationLayer.Communication;
using JalmenexLogic.Miscellaneous.Communication.WPF;
using Jalmenex.MessageBox;
using Analytics;
using CommandProcessor;
using ResourceAccess;
using Simulator;
using ProgramRelayFBD.PresentationLayer;
using ProgramRelayFBD.PresentationLayer.Forms;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Settings;
using ProgramRelayFBD.InfrastructureLayer.DI_Inject_Modules;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.ST;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.ContainersVer2;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2;
using ProgramRelayFBD.DomainLayer.Factories.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ExternalInterfaces.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.Builder;
using ProgramRelayFBD.Analytics;
using ProgramRelayFBD.ApplicationLayer.ST;
using Microsoft.VisualBasic.Logging;
using JalmenexLogic.ResourceAccess.FonManager;
using Microsoft.VisualBasic.ApplicationServices;

namespace ProgramRelayFBD.InfrastructureLayer.Details.DI_Inject_Modules
{
    /// <summary>
    /// Immutable menu entry pairing a command with its display title and description.
    /// </summary>
    sealed class AddOnMenuItem : ICommandDescription
    {
        public ICommand Command { get; }
        public string Title { get; }
        public string Description { get; }
        public AddOnMenuItem(ICommand command, string title, string description)
        {
            Command = command;
            Title = title;
            Description = description;
        }
    }

    /// <summary>
    /// Ninject module for the application; keeps the command-line arguments it was constructed
    /// with.
    /// </summary>
    sealed class MainInjectModule : NinjectModule
    {
        private readonly string[] _commandLineArgs;

        public MainInjectModule(string[] commandLineArgs)
        {
            // Stored as given, so a null array is kept as null.
            _commandLineArgs = commandLineArgs;
        }
    }
}
