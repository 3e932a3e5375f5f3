using System;
using System.Collections.Generic;
using DomainTemplates;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.ValueObjects
{
    /// <summary>
    /// A container parameter of one device instance of the project: the instance and the unique id
    /// of the parameter.
    /// </summary>
    public sealed class DeviceInstanceParameter : ValueObject<DeviceInstanceParameter>
    {
        public Guid DeviceInstanceUId { get; }

        public int ParameterId { get; }

        public DeviceInstanceParameter(Guid deviceInstanceUId, int parameterId)
        {
            DeviceInstanceUId = deviceInstanceUId;
            ParameterId = parameterId;
        }

        /// <summary>
        /// The parameter that a variable's reference from a container points at.
        /// </summary>
        public static DeviceInstanceParameter FromVariableReference(VariableReferenceFromContainer reference)
        {
            if (reference == null) throw new ArgumentNullException(nameof(reference));
            return new DeviceInstanceParameter(reference.DeviceInstanceId, reference.Parameter.ParameterUniqueId);
        }

        protected override IEnumerable<object> GetEqualityAttributes()
        {
            yield return DeviceInstanceUId;
            yield return ParameterId;
        }
    }
}
