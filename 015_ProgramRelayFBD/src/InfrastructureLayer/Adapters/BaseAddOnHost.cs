/*
 * Base for add-on hosts: it keeps the main form presenter for subclasses and reports the version
 * of the assembly holding this code as the logic version.
 */
using System;
using System.Reflection;
using Jalmenex.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters;

internal abstract class BaseAddOnHost : IAddOnHost
{
    protected readonly FormPresenter _mainPresenter;

    protected BaseAddOnHost(FormPresenter formPresenter)
    {
        _mainPresenter = formPresenter;
    }

    public Version? GetJalmenexLogicVersion()
    {
        return Assembly.GetExecutingAssembly().GetName().Version;
    }
}
