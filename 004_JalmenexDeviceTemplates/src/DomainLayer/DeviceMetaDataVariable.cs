/*
 * Describes one device variable: its name, data type, register number and free-text comment. All
 * four are plain read-write properties.
 */
using System;
using System.ComponentModel;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ExternalInterfaces;

namespace Jalmenex.DeviceTemplates.DomainLayer
{
    /// <summary>
    /// The parameterless constructor and public setters let the class be built first and filled in
    /// later, property by property.
    /// </summary>
    [Serializable()]
    public class DeviceMetaDataVariable
    {
        private string _variableName;
        private VariableType _variableDataType;
        private uint _variableRegister;
        private string _comment;

        /// <summary>
        /// Уникальное имя переменной 
        /// </summary>
        public string VariableName
        {
            get => _variableName;
            set => _variableName = value;
        }

        /// <summary>
        /// Тип данных переменной (сигнед - Int16, анссигнед Int16, и тд)
        /// </summary>
        [TypeConverter(typeof(EnumTypeConverter))]
        public VariableType VariableDataType
        {
            get => _variableDataType;
            set => _variableDataType = value;
        }

        /// <summary>
        /// Номер регистра по которому лежит данная переменная
        /// </summary>
        public uint VariableRegister
        {
            get => _variableRegister;
            set => _variableRegister = value;
        }

        /// <summary>
        /// Описание переменной
        /// </summary>
        public string Comment
        {
            get => _comment;
            set => _comment = value;
        }

        /// <summary>
        /// Stores the arguments exactly as given, with no checks. Null names or comments are kept,
        /// and VariableType.Unknown is accepted.
        /// </summary>
        public DeviceMetaDataVariable(string name, VariableType type, uint register, string comment)
        {
            VariableName = name;
            VariableDataType = type;
            VariableRegister = register;
            Comment = comment;
        }
        
        /// <summary>
        /// Starts with empty strings, VariableType.Unknown and register 0, so a new variable holds
        /// no null text until a setter assigns one.
        /// </summary>
        public DeviceMetaDataVariable()
        {
            VariableName = "";
            VariableDataType = VariableType.Unknown;
            VariableRegister = 0;
            Comment = "";
        }
    }
}
