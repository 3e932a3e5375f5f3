/*
 * Turns rows of an imported variable table into network variables for one RS-485 device. Each row
 * is read by column name, made into a device-specific variable model, wrapped in a
 * NetworkVariableInfo and registered with the device. Converting a row therefore also grows the
 * device's own variable list. Array element rows are not supported.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable
{
    using Jalmenex.ExternalInterfaces.Interfaces;
    using Jalmenex.ProgrammableRelay;
    using Jalmenex.ProgrammableRelay.Series200;
    using ProgramRelayFBD.ApplicationLayer.Interfaces;
    using ProgramRelayFBD.Helper;
    using ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable;
    using System;
    using System.Data;

    internal class CsvToNetworkVariablesConverter : CsvToVariablesConverter<NetworkVariableInfo>, IDeviceForCsvSource
    {
        private readonly IRs485DeviceInfo _rs485DeviceInfo;

        public Guid DeviceId => _rs485DeviceInfo.UniqueId;

        public CsvToNetworkVariablesConverter(IRs485DeviceInfo rs485DeviceInfo, ITruncateNameToMaxLengthService truncateNameToMaxLengthService)
            : base(truncateNameToMaxLengthService)
        {
            _rs485DeviceInfo = rs485DeviceInfo ?? throw new ArgumentNullException(nameof(rs485DeviceInfo));
        }

        /// <summary>
        /// VariableType, VariableName and Register are read as required columns and Comment as
        /// optional. The Register value goes through Convert.ToUInt32, so text that is not a
        /// non-negative integer within UInt32 range makes the conversion throw.
        /// </summary>
        public override NetworkVariableInfo CreateVariableFromCsvRow(DataRow dataRow)
        {
            VariableType type = UserNameToType(dataRow.GetValue("VariableType"));
            IRs485VariableInfo variable = _rs485DeviceInfo.CreateVariableModel(type);
            variable.Name = TruncateNameToMaxLengthService.Truncate(dataRow.GetValue("VariableName"));
            variable.Register = Convert.ToUInt32(dataRow.GetValue("Register"));
            // Every imported network variable is marked as retained, and a row without a Comment
            // value gets an empty comment.
            NetworkVariableInfo networkVariable = new NetworkVariableInfo(variable, Guid.Empty)
            {
                Comment = dataRow.TryGetValue("Comment", out string text) ? text : string.Empty,
                IsRetain = true,
            };

            // The device variable takes the wrapper's UniqueId. That id exists only once the
            // wrapper is built, so this assignment has to come after construction and before the
            // variable is added to the device.
            variable.VariableId = networkVariable.UniqueId;
            _rs485DeviceInfo.AddVariableModel(variable);
            return networkVariable;
        }

        public override NetworkVariableInfo CreateArrayElementVariable(DataRow dataRow, NetworkVariableInfo arrayVariable)
        {
            throw new NotSupportedException();
        }
    }
}
