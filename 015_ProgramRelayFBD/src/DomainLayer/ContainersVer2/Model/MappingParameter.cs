/*
 * Entity for one mapping parameter: name, path, data type, optional primitive min and max,
 * visibility and archive flags, enum value names, and a mapping type that must suit the data type.
 * Instances are created with a fresh Guid, rebuilt from a MappingParameterSnapshot, or copied
 * under a new name by AsDuplicate; CreateSnapshot writes them back out, tied to a variable id.
 * EnforceVariableAndMappingTypesInvariant holds the rule that links the two types: the MappingType
 * setter checks it, and a type change uses it to reset an incompatible mapping type to None.
 */
using System;
using System.Collections.Generic;
using DomainTemplates;
using Jalmenex.DeviceContainersVer2.ValueObjects;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Model
{
    public class MappingParameter : Entity<Guid>
    {
        private readonly Guid _uniqueId;
        private object _minValue;
        private object _maxValue;
        private MappingTypeEnum _mappingType;
        public bool IsVisible { get; set; } = true;
        public bool IsEditable { get; set; } = true;
        public string Path { get; set; }
        public string Name { get; set; }

        public object MinValue
        {
            get { return _minValue; }

            set
            {
                // Only null or a boxed primitive such as int, uint, float or bool is accepted;
                // decimal, string or any other object throws ArgumentException.
                if ((value != null) && !value.GetType()
                                             .IsPrimitive)
                {
                    throw new ArgumentException(nameof(value));
                }
                _minValue = value;
            }
        }

        public object MaxValue
        {
            get { return _maxValue; }

            set
            {
                if ((value != null) && !value.GetType()
                                             .IsPrimitive)
                {
                    throw new ArgumentException(nameof(value));
                }
                _maxValue = value;
            }
        }

        public bool IsArchivable { get; set; }

        public MappingTypeEnum MappingType
        {
            get { return _mappingType; }

            set
            {
                // The check uses the current DataType, so DataType must be set first; for Float,
                // anything but None throws InvalidOperationException.
                if (!EnforceVariableAndMappingTypesInvariant(DataType, value))
                {
                    throw new InvalidOperationException();
                }
                _mappingType = value;
            }
        }

        public VariableType DataType { get; private set; }
        public List<string> EnumValues { get; set; }

        private MappingParameter(Guid uniqueId,
                                 string name,
                                 VariableType dataType,
                                 object minValue = null,
                                 object maxValue = null)
        {
            // A default Guid throws ArgumentNullException. Min and max then go through their
            // validating setters, and MappingType keeps its enum default because it is not set
            // here.
            if (uniqueId == default)
            {
                throw new ArgumentNullException(nameof(uniqueId));
            }

            _uniqueId = uniqueId;
            Name = name;
            MinValue = minValue;
            MaxValue = maxValue;
            DataType = dataType;
        }

        internal MappingParameter(string name,
                                  VariableType dataType,
                                  object minValue = null,
                                  object maxValue = null)
            : this(Guid.NewGuid(), name, dataType, minValue, maxValue)
        {
        }

        internal MappingParameter(MappingParameterSnapshot snapshot)
            : this(snapshot.EntityUniqueId, snapshot.Name, snapshot.VariableType, snapshot.MinValue, snapshot.MaxValue)
        {
            IsVisible = snapshot.IsVisible;
            IsEditable = snapshot.IsEditable;

            IsArchivable = snapshot.IsArchivable;
            // This goes through the validating setter after DataType is known, so a snapshot that
            // pairs Float with a non-None mapping type throws InvalidOperationException.
            MappingType = snapshot.MappingType;
            Path = snapshot.Path;
            EnumValues = snapshot.EnumValues;
        }

        /// <summary>
        /// The copy gets a fresh Guid. The initializer runs after the constructor, so DataType is
        /// already set when MappingType is validated. EnumValues is the same list instance, so
        /// changes to it show in both copies.
        /// </summary>
        internal static MappingParameter AsDuplicate(MappingParameter other, string name)
        {
            return new MappingParameter(Guid.NewGuid(), name, other.DataType, other.MinValue, other.MaxValue)
            {
                IsVisible = other.IsVisible,
                IsEditable = other.IsEditable,

                IsArchivable = other.IsArchivable,
                MappingType = other.MappingType,
                
                Path = other.Path,
                EnumValues = other.EnumValues
            };
        }

        /// <summary>
        /// The variable id stored here lets MappingParameterStoreModel.RemoveSnapshotByVariable
        /// drop every snapshot of that variable later.
        /// </summary>
        internal MappingParameterSnapshot CreateSnapshot(Guid variableInfoUId)
        {
            return new MappingParameterSnapshot
            {
                EntityUniqueId = _uniqueId,
                Name = Name,
                MinValue = MinValue,
                MaxValue = MaxValue,
                IsVisible = IsVisible,
                IsEditable = IsEditable,
               
                IsArchivable = IsArchivable,
                MappingType = MappingType,
                VariableType = DataType,
                VariableInfoUniqueId = variableInfoUId,
                Path = Path,
                EnumValues = EnumValues
            };
        }

        protected override Guid GetUniqueAttribute() => _uniqueId;

        internal object GetMinValueByDataType() => GetMinValueByDataType(DataType);

        internal static object GetMinValueByDataType(VariableType dataType)
        {
            // Returns the floor of a type's range: boxed uint 0 for both unsigned types,
            // float.MinValue for Float and false for Bool; any other type throws
            // NotSupportedException.
            return dataType switch
            {
                VariableType.UInt8 => 0u,
                VariableType.UInt16 => 0u,
                VariableType.Float => float.MinValue,
                VariableType.Bool => false,
                _ => throw new NotSupportedException()
            };
        }

        internal object GetMaxValueByDataType() => GetMaxValueByDataType(DataType);

        internal static object GetMaxValueByDataType(VariableType dataType)
        {
            // These ceilings pair with the floors above: UInt8 spans 0u..255u and UInt16 spans
            // 0u..65535u, all boxed as uint.
            return dataType switch
            {
                VariableType.UInt8 => 255u,
                VariableType.UInt16 => 65535u,
                VariableType.Float => float.MaxValue,
                VariableType.Bool => true,
                _ => throw new NotSupportedException()
            };
        }

        internal void ChangeVariableTypeWithMappingTypeCorrection(VariableType dataType)
        {
           

            // The field is written directly because the setter would check against the old
            // DataType. None is allowed for every type, so the result always satisfies the rule:
            // UInt16 with U16Hours changed to Float becomes None, while Seconds survives a change
            // from UInt16 to UInt8.
            if (!EnforceVariableAndMappingTypesInvariant(dataType, MappingType))
            {
                _mappingType = MappingTypeEnum.None;
            }
            DataType = dataType;
        }

        private static bool EnforceVariableAndMappingTypesInvariant(VariableType variableType,
                                                                   MappingTypeEnum mappingType)
        {
            // UInt16 allows U16Hours, None, Milliseconds and Seconds; Float allows only None;
            // every other type, UInt8 and Bool included, allows None, Milliseconds and Seconds.
            return (variableType switch
            {
                VariableType.UInt16 => mappingType is MappingTypeEnum.U16Hours or MappingTypeEnum.None or MappingTypeEnum.Milliseconds or MappingTypeEnum.Seconds,
                VariableType.Float => mappingType == MappingTypeEnum.None,
                _ => mappingType is MappingTypeEnum.None or MappingTypeEnum.Milliseconds or MappingTypeEnum.Seconds
            });
        }
      }
}
