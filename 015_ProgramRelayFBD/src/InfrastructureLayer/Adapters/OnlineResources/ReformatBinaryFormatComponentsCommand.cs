/*
 * Carries two lists of component file paths, one for macros and one for devices, to be
 * reformatted. The constructor copies each sequence into an array, so later changes to the source
 * sequences do not reach the command.
 */
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineResources;

public class ReformatBinaryFormatComponentsCommand
{
    public string[] MacroComponentFiles { get; }
    public string[] DeviceComponentFiles { get; }
    
    public ReformatBinaryFormatComponentsCommand(IEnumerable<string> macroComponentFiles,
        IEnumerable<string> deviceComponentFiles)
    {
        MacroComponentFiles = macroComponentFiles.ToArray();
        DeviceComponentFiles = deviceComponentFiles.ToArray();
    }
    
}
