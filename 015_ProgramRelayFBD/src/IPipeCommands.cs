using ProgramRelayFBD.Factories;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Builds commands for the named pipe, one factory method for each action it supports.
    /// </summary>
    internal interface IPipeCommands
    {
        IPipeCommand GetExitCommand();
        IPipeCommand GetConnectToDeviceCommand(SettingSerialPort.SettingPort settings);
        IPipeCommand GetStoreProjectCommand(string fileName);
        IPipeCommand GetOpenProjectCommand(string fileName);
    }
}
