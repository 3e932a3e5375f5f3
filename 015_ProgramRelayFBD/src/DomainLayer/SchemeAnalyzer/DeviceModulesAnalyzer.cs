using System;
using System.Collections.Generic;
using Jalmenex.General.Interfaces;
using ProgramRelayFBD.ApplicationLayer.Series200;

namespace ProgramRelayFBD.DomainLayer.SchemeAnalyzer;

/// <summary>
/// Tells the device of each extension module of the project: one block of the constant memory
/// per module with its address on the bus, the function by which it is reached, and the version
/// and the name it must have, each of the two after its length.
/// </summary>
internal sealed class DeviceModulesAnalyzer : BaseAnalyzer
{
    internal override void Analyze(IBuilderFacade builderFacade)
    {
        // Only the series 200 facade knows the extension modules of the device.
        if (builderFacade is not BuilderFacade series200BuilderFacade)
            throw new InvalidOperationException();
        foreach (var module in series200BuilderFacade.GetDeviceModules())
        {
            var structure = module.Structure;
            var version = structure.VerValue ?? Array.Empty<byte>();
            var block = new List<byte>();
            block.AddRange(BitConverter.GetBytes(structure.Address));
            block.Add(checked((byte)structure.Function));
            block.Add(checked((byte)version.Length));
            block.AddRange(version);
            block.Add(checked((byte)structure.NameValue.Length));
            block.AddRange(structure.NameValue);
            series200BuilderFacade.Write(block);
        }
    }
}
