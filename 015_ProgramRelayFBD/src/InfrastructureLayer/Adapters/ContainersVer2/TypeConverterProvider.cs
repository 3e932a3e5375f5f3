/*
 * Builds a TypeConverter for one parameter from the simple CLR type name of its data type, refined
 * by its mapping type. Unsigned integer types get a hex-formatting converter for the Unsigned
 * mapping, a bitmask converter for Bitmask, and a plain unsigned converter otherwise. Signed and
 * DateTime types ignore the mapping. Enum pointers get a converter built from the supplied enum
 * strings and the value limits. String types need a code page or a string-value mapping. Any other
 * type name, or an unsupported string mapping, throws NotSupportedException. The class holds no
 * state; each call except the Single case builds a new converter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Jalmenex.DeviceContainersVer2;
using Jalmenex.DeviceContainersVer2.Entities;
using Jalmenex.DeviceContainersVer2.ValueObjects;
using Jalmenex.ExternalInterfaces.TypeConverters;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2;

public class TypeConverterProvider : ITypeConverterProvider
{
    public TypeConverter GetByParameterDataType(DataType dataType,DescriptorSection descriptorSection,
        ParameterType parameterType,IEnumerable<string> enumStrings,int codePage)
    {
        TypeConverter typeConverter;
        // The strings line number is read for every type, but only the EnumValuePointer case uses
        // the parsed index; -1 stands for a descriptor without one.
        var stringsLineNumber=descriptorSection.GetStringsLineNumber();
        var enumStringsIndex = stringsLineNumber?.ParseWithHexRecognitionAsInt() ?? -1;
        // Matching is on the simple type name, such as "UInt32" rather than "System.UInt32", so a
        // new data type needs its own case here.
        switch(dataType.Type.Name)
        {
            case "Single":
                // A MantissaExponent mapping selects StringFloatConverter, and every other mapping
                // selects FloatStringConverter; both are shared Instance objects, not new
                // converters.
                typeConverter = dataType.MappingType == MappingTypeEnum.MantissaExponent ? 
                    StringFloatConverter.Instance : 
                    FloatStringConverter.Instance;
                break;
            case "UInt32":
                // Only the Unsigned mapping sets HexFormat. Mappings other than Unsigned and
                // Bitmask, None included, fall to a plain unsigned converter. UInt16 and Byte
                // below follow the same pattern.
                switch(dataType.MappingType)
                {
                    case MappingTypeEnum.Unsigned:
                        typeConverter = new UnsignedStringConverter(TypeDescriptor.GetConverter(typeof(UInt32)))
                        {
                            HexFormat = true
                        };break;
                    case MappingTypeEnum.Bitmask:
                        typeConverter = new BitMaskStringConverter(TypeDescriptor.GetConverter(typeof(UInt32)));break;
                    default:
                        typeConverter = new UnsignedStringConverter(TypeDescriptor.GetConverter(typeof(UInt32)));break;
                }
                break;
            case "UInt16":
                switch(dataType.MappingType)
                {
                    case MappingTypeEnum.Unsigned:
                        typeConverter = new UnsignedStringConverter(TypeDescriptor.GetConverter(typeof(UInt16)))
                        {
                            HexFormat = true
                        };break;
                    case MappingTypeEnum.Bitmask:
                        typeConverter = new BitMaskStringConverter(TypeDescriptor.GetConverter(typeof(UInt16)));break;
                    default:
                        typeConverter = new UnsignedStringConverter(TypeDescriptor.GetConverter(typeof(UInt16)));break;
                }
                break;
            case "Byte":
                switch(dataType.MappingType)
                {
                    case MappingTypeEnum.Unsigned:
                        typeConverter = new UnsignedStringConverter(TypeDescriptor.GetConverter(typeof(Byte)))
                        {
                            HexFormat = true
                        };break;
                    case MappingTypeEnum.Bitmask:
                        typeConverter = new BitMaskStringConverter(TypeDescriptor.GetConverter(typeof(Byte)));break;
                    default:
                        typeConverter = new UnsignedStringConverter(TypeDescriptor.GetConverter(typeof(Byte)));break;
                }
                break;
            // Signed types take the same converter whatever their MappingType is.
            case "Int32":
                typeConverter = new SignedStringConverter(TypeDescriptor.GetConverter(typeof(Int32)));
                break;
            case "Int16":
                typeConverter = new SignedStringConverter(TypeDescriptor.GetConverter(typeof(Int16)));
                break;
            case "SByte":
                typeConverter = new SignedStringConverter(TypeDescriptor.GetConverter(typeof(SByte)));
                break;
            case "DateTime":
                typeConverter = new DateTimeUIntConverter();
                break;
            case "EnumValuePointer":
                var enumValueProvider = new EnumValueProvider(enumStrings);
                // The third argument is the parameter type's MaxValue plus one, so a MaxValue of 7
                // gives 8. The descriptor's minimum and maximum override the parameter type's
                // limits whenever they are non-null.
                typeConverter = new EnumTypeConverter(enumValueProvider,
                    enumStringsIndex,
                    Convert.ToInt32(parameterType.MaxValue) + 1,
                    Convert.ToInt32(descriptorSection.GetMinimumValue() ?? parameterType.MinValue),
                    Convert.ToInt32(descriptorSection.GetMaximumValue() ?? parameterType.MaxValue));
                break;
            case "String":
                // Only None, using the caller's codePage, and StringValue are accepted; any other
                // string mapping throws.
                switch(dataType.MappingType)
                {
                    case MappingTypeEnum.None:
                        typeConverter = new StringCodePageConverter(codePage);
                        break;
                    case MappingTypeEnum.StringValue:
                        typeConverter = new StringValueConverter();
                        break;
                    default:
                        throw new NotSupportedException();
                } 
                break;
            default:
               throw new NotSupportedException();
        }
        return typeConverter;
    }
}
