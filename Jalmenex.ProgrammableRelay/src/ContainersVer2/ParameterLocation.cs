using System;

namespace Jalmenex.ProgrammableRelay.ContainersVer2
{
    /// <summary>
    /// Where a parameter of the device lives: the container that holds it and its id there.
    /// </summary>
    public sealed class ParameterLocation : IEquatable<ParameterLocation>
    {
        public ParameterLocation(string containerName, string parameterId)
        {
            ContainerName = containerName;
            ParameterId = parameterId;
        }

        public string ContainerName { get; }

        public string ParameterId { get; }

        public bool Equals(ParameterLocation other)
        {
            return other != null
                && string.Equals(other.ContainerName, ContainerName, StringComparison.OrdinalIgnoreCase)
                && string.Equals(other.ParameterId, ParameterId, StringComparison.OrdinalIgnoreCase);
        }

        public override bool Equals(object obj) => Equals(obj as ParameterLocation);

        public override int GetHashCode()
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(ContainerName ?? string.Empty) * 397
                ^ StringComparer.OrdinalIgnoreCase.GetHashCode(ParameterId ?? string.Empty);
        }

        public override string ToString() => ContainerName + "." + ParameterId;
    }
}
