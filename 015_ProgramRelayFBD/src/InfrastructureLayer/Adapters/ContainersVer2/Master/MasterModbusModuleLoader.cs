/*
 * Loads the master module by resolving type MasterModbus.Main.MasterModule as IModule from
 * MasterModbus.Main.dll.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Master;

internal sealed class MasterModbusModuleLoader
{
    private const string MasterModuleFileName = "MasterModbus.Main.dll";

    [SuppressMessage("Security", "CA5398:Avoid hardcoded SslProtocols values", Justification = "<Ожидание>")]
    public static IModule LoadMainModule()
    {
        // The path is built from the application's base directory, so it does not depend on the
        // process's working directory.
        var masterModulePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, MasterModuleFileName);
        return ModuleLoader.Resolve<IModule>(masterModulePath, "MasterModbus.Main.MasterModule");
    }
}
