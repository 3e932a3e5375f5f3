/*
 * Turns the text of a pipe client's message into commands. CreatePipeCommands splits the message
 * into lines, trims them and drops empty ones. Each line's first word chooses, ignoring case, one
 * of the IPipeCommands factory methods, and the rest of the line is its argument. For
 * ConnectToDevice that argument is parsed into port settings first. The list is built eagerly, so
 * one bad line makes the whole call throw and no command is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProgramRelayFBD.Factories;

namespace ProgramRelayFBD
{
    internal interface IPipeCommands
    {
        IPipeCommand GetExitCommand();
        IPipeCommand GetConnectToDeviceCommand(SettingSerialPort.SettingPort settings);
        IPipeCommand GetStoreProjectCommand(string fileName);
        IPipeCommand GetOpenProjectCommand(string fileName);
    }
}

namespace ProgramRelayFBD.Factories
{
    /// <summary>
    /// Sets the port of the device and looks for the device on it at the request of the pipe's
    /// client.
    /// </summary>
    public sealed class ConnectToDeviceCommand : IPipeCommand
    {
        private readonly SettingSerialPort.SettingPort _settings;
        /// <summary>
        /// Receives the stored settings and the callback that Execute is given.
        /// </summary>
        private readonly Action<SettingSerialPort.SettingPort, Action<string>> _connect;

        public ConnectToDeviceCommand(SettingSerialPort.SettingPort settings, Action<SettingSerialPort.SettingPort, Action<string>> connect)
        {
            _settings = settings ?? throw new ArgumentNullException(nameof(settings));
            _connect = connect ?? throw new ArgumentNullException(nameof(connect));
        }

        public void Execute(Action<string> callback) => _connect(_settings, callback);
    }

    /// <summary>
    /// Reads the commands of a message of the pipe's client: one command a line, its name first and
    /// then its argument, as the replies name them: "OpenProject file", "StoreProject file",
    /// "ConnectToDevice port baudrate" and "Exit".
    /// </summary>
    internal sealed class PipeCommandFactory
    {
        public IEnumerable<IPipeCommand> CreatePipeCommands(string message, IPipeCommands commands)
        {
            if (message == null)
                throw new ArgumentNullException(nameof(message));
            if (commands == null)
                throw new ArgumentNullException(nameof(commands));

            // ToList forces every line to parse here, so an unknown command or bad argument throws
            // before any command can run.
            return message.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(line => line.Trim())
                .Where(line => line.Length > 0)
                .Select(line => CreatePipeCommand(line, commands))
                .ToList();
        }

        private static IPipeCommand CreatePipeCommand(string line, IPipeCommands commands)
        {
            // Only the first space splits the line, so "OpenProject C:\My Files\a.prj" keeps
            // "C:\My Files\a.prj" whole as the argument.
            var separator = line.IndexOf(' ');
            var name = separator < 0 ? line : line.Substring(0, separator);
            var argument = separator < 0 ? string.Empty : line.Substring(separator + 1).Trim();

            // Upper-casing makes the match case-insensitive; errors still show the name as typed.
            // Exit ignores any argument.
            switch (name.ToUpperInvariant())
            {
                case "EXIT":
                    return commands.GetExitCommand();
                case "OPENPROJECT":
                    return commands.GetOpenProjectCommand(RequireArgument(name, argument));
                case "STOREPROJECT":
                    return commands.GetStoreProjectCommand(RequireArgument(name, argument));
                case "CONNECTTODEVICE":
                    return commands.GetConnectToDeviceCommand(ParsePortSettings(RequireArgument(name, argument)));
                default:
                    throw new InvalidOperationException($"Unknown command {name}");
            }
        }

        private static string RequireArgument(string name, string argument)
        {
            // The line was trimmed earlier, so "OpenProject   " has no space left and arrives here
            // with an empty argument, which throws.
            return argument.Length > 0 ? argument : throw new InvalidOperationException($"{name} needs an argument");
        }

        /// <summary>
        /// The port comes first; the baud rate after it is one of SettingSerialPort.BaudRate's values.
        /// </summary>
        private static SettingSerialPort.SettingPort ParsePortSettings(string argument)
        {
            var parts = argument.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // The checks short-circuit, so parts[1] is read only when there are exactly two parts.
            // "COM3 9600" passes only if BaudRate defines 9600; "COM3" alone or a value of 0
            // throws.
            if (parts.Length != 2 || !int.TryParse(parts[1], out var bps) ||
                !Enum.IsDefined(typeof(SettingSerialPort.BaudRate), bps) || bps == 0)
            {
                throw new InvalidOperationException($"ConnectToDevice needs a port and a baud rate: {argument}");
            }
            return new SettingSerialPort.SettingPort(parts[0], (SettingSerialPort.BaudRate)bps);
        }
    }
}
