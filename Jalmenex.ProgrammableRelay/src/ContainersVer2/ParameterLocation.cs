/*
 * Names a parameter by its container and id, so it can serve as a dictionary or set key: two
 * locations are equal when their ids match and their container names match ignoring case.
 */
using System;

namespace Jalmenex.ProgrammableRelay.ContainersVer2
{
    /// <summary>
    /// Where a parameter of the device lives: the container that holds it and its id there.
    /// </summary>
    public sealed class ParameterLocation : IEquatable<ParameterLocation>
    {
        public ParameterLocation(string containerName, int parameterId)
        {
            ContainerName = containerName;
            ParameterId = parameterId;
        }

        public string ContainerName { get; }

        public int ParameterId { get; }

        public bool Equals(ParameterLocation other)
        {
            return other != null
                && string.Equals(other.ContainerName, ContainerName, StringComparison.OrdinalIgnoreCase)
                && other.ParameterId == ParameterId;
        }

        public override bool Equals(object obj) => Equals(obj as ParameterLocation);

        public override int GetHashCode()
        {
            // Hashes the name with the same case-insensitive comparer that Equals uses, so names
            // differing only in case hash alike; a null name hashes as an empty one.
            return StringComparer.OrdinalIgnoreCase.GetHashCode(ContainerName ?? string.Empty) * 397
                ^ ParameterId;
        }

        /// <summary>
        /// For example, container Logic with id 5 gives "Logic.5".
        /// </summary>
        public override string ToString() => ContainerName + "." + ParameterId;
    }
}
