using System;
using CommandProcessor;

namespace AddOn.Messages.Commands
{
    /// <summary>
    /// Runs the command of an add-on that its menu item stands for.
    /// </summary>
    public sealed class ExecuteCommand : Command
    {
        public ExecuteCommand(Guid commandUId, Version hostVersion)
        {
            CommandUId = commandUId;
            HostVersion = hostVersion;
        }

        public Guid CommandUId { get; }

        /// <summary>
        /// Version of the program that hosts the add-on.
        /// </summary>
        public Version HostVersion { get; }
    }
}
