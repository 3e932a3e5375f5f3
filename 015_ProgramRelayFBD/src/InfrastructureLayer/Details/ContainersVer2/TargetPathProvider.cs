using System.Collections.Generic;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;

namespace ProgramRelayFBD.InfrastructureLayer.Details.ContainersVer2
{
    /// <summary>
    /// Maps a module model string (Dev value) to its deployment path.
    /// </summary>
    public class TargetPathProvider : ITargetPathProvider
    {
        private readonly Dictionary<string, string> _paths = new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase);

        public void AddTargetPath(string targetPath, string devValue)
        {
            // Adding the same model twice, in any case, throws; an unknown model returns null.
            _paths.Add(devValue, targetPath);
        }

        public string GetTargetPathByDevValue(string devValue) => _paths.TryGetValue(devValue, out var targetPath) ? targetPath : null;
    }
}
