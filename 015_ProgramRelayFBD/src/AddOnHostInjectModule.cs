/*
 * Registers, for the add-on host's Ninject kernel, the IProjectVariablesHost binding, built around
 * the FormPresenter handed to this module.
 */
using Ninject.Modules;
using Jalmenex.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.AddOns;

namespace ProgramRelayFBD;

// Environment of AddOn host program extention
internal sealed class AddOnHostInjectModule : NinjectModule
{
    private readonly FormPresenter _formPresenter;

    public AddOnHostInjectModule(FormPresenter formPresenter)
    {
        _formPresenter = formPresenter;
    }

    /// <summary>
    /// Singleton scope gives every resolution from this kernel one shared ProjectVariablesAdapter,
    /// constructed with the stored presenter.
    /// </summary>
    public override void Load()
    {
        // Variables
        Bind<IProjectVariablesHost>().To<ProjectVariablesAdapter>().InSingletonScope().WithConstructorArgument(typeof(FormPresenter), _formPresenter);
    }
}
