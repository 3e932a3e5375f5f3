/*
 * Pairs a path, copied into an array, with a command that shows the usage. A null path throws from
 * ToArray, and any null segment raises ArgumentException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor
{
    public sealed class UsageData
    {
        public string[] Path { get; }

        public ICommand ShowUsageCommand { get; }

        public UsageData(IEnumerable<string> path, ICommand showUsageCommand)
        {
            Path = path.ToArray();

            if (Path.Any(item => item == null))
                throw new ArgumentException(nameof(path));

            ShowUsageCommand = showUsageCommand;
        }
    }
}
