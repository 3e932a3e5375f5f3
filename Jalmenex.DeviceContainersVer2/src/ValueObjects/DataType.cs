using System;
using System.Collections.Generic;
using DomainTemplates;

namespace Jalmenex.DeviceContainersVer2.ValueObjects
{
    /// <summary>
    /// CLR type of a parameter's value and the mapping it is shown with.
    /// </summary>
    public sealed class DataType : ValueObject<DataType>
    {
        public DataType(Type type, MappingTypeEnum mappingType)
        {
            Type = type ?? throw new ArgumentNullException(nameof(type));
            MappingType = mappingType;
        }

        public Type Type { get; }

        public MappingTypeEnum MappingType { get; }

        protected override IEnumerable<object> GetEqualityAttributes()
        {
            yield return Type;
            yield return MappingType;
        }
    }
}
