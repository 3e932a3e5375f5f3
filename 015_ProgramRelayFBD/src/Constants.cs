/*
 * Shared string constants for the visualization assembly and adapter type names, an action name,
 * hyper-reference keys, the template file extension and two device command texts, plus a
 * zero-filled byte block.
 */
using System.Runtime.CompilerServices;

namespace ProgramRelayFBD
{
    static internal class Constants
    {
        internal const string VisualizationDll = "Jalmenex.Visualization.dll";
        internal const string VisualizationAdapter = "Jalmenex.Visualization.VisualizationAdapter";
        internal const string VarDescChangedActionName = @"VariableDescriptor Changed";
        internal const string DeviceSettingsHyperReference = "DeviceSettings";
        internal const string ContainerTemplateFileExtension = ".template";
        internal const string DisableLogicCommandText = "stopProgramm";
        internal const string RebootCommandText = "I will restart the device now!";
        internal const string PasswordEntryHyperReference = "password";

        /// <summary>
        /// Значение пустой ячейки стека программы.
        /// </summary>
        internal static byte[] NullBytes => new byte[4];
    }
}
