/*
 * Maps a container type name and a size given as text to the VariableType of a program variable
 * that can hold it. The name is upper-cased, so case does not matter. Any pair without a case
 * throws NotSupportedException naming the type and the parsed size. For example, ("enum", "1")
 * gives Bool and ("ENUM", "2") gives UInt16.
 */
using System;
using System.Globalization;
using Jalmenex.ProgrammableRelay;

namespace Jalmenex.DeviceContainersVer2.ValueObjects
{
    /// <summary>
    /// Type of the program variable that can hold a container parameter of the given type.
    /// </summary>
    public static class ParameterTypeConverter
    {
        public static VariableType ConvertToVariableType(string typeName, string typeSize)
        {
            if (typeName == null)
            {
                throw new ArgumentNullException(nameof(typeName));
            }

            // The size is parsed before the name is checked, and the exception message uses this
            // parsed number.
            var size = typeSize.ParseWithHexRecognitionAsInt();
            switch (typeName.ToUpperInvariant())
            {
                // This guarded case must stay before the plain ENUM case. Otherwise a one-byte
                // ENUM would become Byte instead of Bool.
                case ParameterType.Enumeration when size == 1:
                    return VariableType.Bool;
                case ParameterType.Enumeration:
                case ParameterType.Unsigned:
                case ParameterType.Time:
                    switch (size)
                    {
                        case 1:
                            return VariableType.Byte;
                        case 2:
                            return VariableType.UInt16;
                        case 4:
                            return VariableType.UInt32;
                    }

                    break;
                // Only sizes 2 and 4 are mapped for SIGNED; a one-byte SIGNED throws.
                case ParameterType.Signed:
                    switch (size)
                    {
                        case 2:
                            return VariableType.Int16;
                        case 4:
                            return VariableType.Int32;
                    }

                    break;
                // FLOAT maps only at 4 bytes. STRING has no case and always throws.
                case ParameterType.Float when size == 4:
                    return VariableType.Float32;
            }

            throw new NotSupportedException(typeName + " " + size.ToString(CultureInfo.InvariantCulture));
        }
    }
}
