/*
 * Describes a container parameter's type by its type name, byte size and mapping, and derives from
 * these the CLR type the device holds and the CLR type used for display. SizeOf, both
 * FromVariableType overloads and FromPropertySection all go through the private constructor. The
 * constructor resolves both CLR types right away, so an unsupported name and size pair throws
 * NotSupportedException when the object is made, not later. Only the name, size and mapping are
 * yielded for equality, because the two derived types follow from them. MinValue and MaxValue read
 * the limits of the value type through reflection.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DomainTemplates;
using Jalmenex.DeviceContainersVer2.Entities;
using Jalmenex.ProgrammableRelay;

namespace Jalmenex.DeviceContainersVer2.ValueObjects
{
    /// <summary>
    /// Type of a container parameter as its PROPERTY section gives it: the type name (UNSIGNED,
    /// SIGNED, FLOAT, ENUM, STRING, TIME), the size in bytes and the mapping.
    /// </summary>
    public sealed class ParameterType : ValueObject<ParameterType>
    {
        /// <summary>
        /// Names in upper case. The constructor upper-cases its input, so "unsigned" from a section
        /// matches these. ParameterTypeConverter switches on the same constants.
        /// </summary>
        internal const string Unsigned = "UNSIGNED";
        internal const string Signed = "SIGNED";
        internal const string Float = "FLOAT";
        internal const string Enumeration = "ENUM";
        internal const string String = "STRING";
        internal const string Time = "TIME";

        private ParameterType(string typeName, int typeSize, MappingTypeEnum mappingType)
        {
            // Invariant upper-casing makes the switches below ignore case; for example "float"
            // becomes "FLOAT".
            TypeName = typeName.ToUpperInvariant();
            TypeSize = typeSize;
            MappingType = mappingType;
            // ValueType must be built before DisplayType, because GetDisplayClrType falls back to
            // ValueType.Type. For example, "enum" with size 2 gives ushort as the value type and
            // EnumValuePointer as the display type.
            ValueType = new DataType(GetValueClrType(TypeName, typeSize), mappingType);
            DisplayType = new DataType(GetDisplayClrType(TypeName, ValueType.Type), mappingType);
        }

        public string TypeName { get; }

        /// <summary>
        /// Size of the value in bytes.
        /// </summary>
        public int TypeSize { get; }

        /// <summary>
        /// Same number as TypeSize under a second name.
        /// </summary>
        public int Size => TypeSize;

        public MappingTypeEnum MappingType { get; }

        /// <summary>
        /// Type in which the device holds the value.
        /// </summary>
        public DataType ValueType { get; }

        /// <summary>
        /// Type in which the value is shown: an <see cref="EnumValuePointer"/> for an
        /// enumeration, a date for a time.
        /// </summary>
        public DataType DisplayType { get; }

        /// <summary>
        /// Boxed limit of the value type. For UNSIGNED of 2 bytes, MinValue is 0 and MaxValue is
        /// 65535. For STRING both are null.
        /// </summary>
        public object MinValue => GetLimit(ValueType.Type, "MinValue");

        public object MaxValue => GetLimit(ValueType.Type, "MaxValue");

        /// <summary>
        /// The mapping is None, which has the same value as Decimal. A null name throws here,
        /// before the constructor would upper-case it.
        /// </summary>
        public static ParameterType SizeOf(string typeName, int typeSize)
        {
            if (typeName == null)
            {
                throw new ArgumentNullException(nameof(typeName));
            }

            return new ParameterType(typeName, typeSize, MappingTypeEnum.None);
        }

        public static ParameterType FromVariableType(VariableType variableType)
        {
            return FromVariableType(variableType, MappingTypeEnum.None);
        }

        /// <summary>
        /// Type of the parameter that holds a variable of the program: Bool as a one-byte ENUM,
        /// unsigned integers of 1, 2 and 4 bytes as UNSIGNED, Float as a four-byte FLOAT.
        /// </summary>
        public static ParameterType FromVariableType(VariableType variableType, MappingTypeEnum mappingType)
        {
            // Bool becomes a one-byte ENUM, so its value type is byte and its display type is
            // EnumValuePointer. Any VariableType without a case throws with its own name.
            switch (variableType)
            {
                case VariableType.Bool:
                    return new ParameterType(Enumeration, 1, mappingType);
                case VariableType.Byte:
                    return new ParameterType(Unsigned, 1, mappingType);
                case VariableType.UInt16:
                    return new ParameterType(Unsigned, 2, mappingType);
                case VariableType.UInt32:
                    return new ParameterType(Unsigned, 4, mappingType);
                case VariableType.Int16:
                    return new ParameterType(Signed, 2, mappingType);
                case VariableType.Int32:
                    return new ParameterType(Signed, 4, mappingType);
                case VariableType.Float32:
                    return new ParameterType(Float, 4, mappingType);
                default:
                    throw new NotSupportedException(variableType.ToString());
            }
        }

        public static ParameterType FromPropertySection(PropertySection propertySection)
        {
            if (propertySection == null)
            {
                throw new ArgumentNullException(nameof(propertySection));
            }

            // The section's name, size and mapping are taken as they are; the constructor
            // upper-cases the name and checks the combination.
            return new ParameterType(propertySection.TypeName, propertySection.TypeSize, propertySection.MappingType);
        }

        protected override IEnumerable<object> GetEqualityAttributes()
        {
            yield return TypeName;
            yield return TypeSize;
            yield return MappingType;
        }

        /// <summary>
        /// Expects the name already upper-cased. UNSIGNED, ENUM and TIME share the unsigned sizes.
        /// SIGNED accepts 1, 2 or 4 bytes, FLOAT accepts only 4, and STRING accepts any size. Every
        /// other pair, such as FLOAT 8 or SIGNED 3, reaches the throw at the end.
        /// </summary>
        private static Type GetValueClrType(string typeName, int typeSize)
        {
            switch (typeName)
            {
                case Unsigned:
                case Enumeration:
                case Time:
                    return GetUnsignedClrType(typeSize);
                case Signed:
                    switch (typeSize)
                    {
                        case 1:
                            return typeof(sbyte);
                        case 2:
                            return typeof(short);
                        case 4:
                            return typeof(int);
                    }

                    // Leaving the switch here falls through to the exception below.
                    break;
                case Float:
                    if (typeSize == 4)
                    {
                        return typeof(float);
                    }

                    break;
                case String:
                    return typeof(string);
            }

            throw new NotSupportedException(typeName + " " + typeSize.ToString(CultureInfo.InvariantCulture));
        }

        private static Type GetUnsignedClrType(int typeSize)
        {
            switch (typeSize)
            {
                case 1:
                    return typeof(byte);
                case 2:
                    return typeof(ushort);
                case 4:
                    return typeof(uint);
                default:
                    throw new NotSupportedException(typeSize.ToString(CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Only ENUM and TIME are shown in a different type than they are held in; for example,
        /// TIME of 4 bytes is held as uint and shown as DateTime.
        /// </summary>
        private static Type GetDisplayClrType(string typeName, Type valueType)
        {
            switch (typeName)
            {
                case Enumeration:
                    return typeof(EnumValuePointer);
                case Time:
                    return typeof(DateTime);
                default:
                    return valueType;
            }
        }

        private static object GetLimit(Type type, string fieldName)
        {
            // string has no MinValue or MaxValue field, so it yields null. byte, ushort, uint,
            // sbyte, short, int and float each have such public constants, which GetField finds
            // and GetValue(null) reads. The limit is looked up again on every access.
            return type == typeof(string) ? null : type.GetField(fieldName).GetValue(null);
        }
    }
}
