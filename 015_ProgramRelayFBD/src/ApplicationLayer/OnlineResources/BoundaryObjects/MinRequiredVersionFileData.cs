/*
 * Holds a minimum required version string together with the component uniqueness attribute it
 * belongs to; both are stored as given, with no checks.
 */
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.ApplicationLayer.OnlineResources.BoundaryObjects
{
    public class MinRequiredVersionFileData
    {
        public ComponentUniquenessAttribute UniquenessAttribute { get; }

        public string MinRequiredVersion { get; }

        public MinRequiredVersionFileData(string minRequiredVersion, 
            ComponentUniquenessAttribute uniquenessAttribute)
        {
            MinRequiredVersion = minRequiredVersion;

            UniquenessAttribute = uniquenessAttribute;
        }
    }
}
