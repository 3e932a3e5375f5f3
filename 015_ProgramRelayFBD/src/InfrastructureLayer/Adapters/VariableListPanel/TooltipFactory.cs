/*
 * Builds the tooltip shown for a row of the variable table: CreateByVariable picks a text builder
 * by the variable's runtime class and puts the result into a new NTooltipInfo caption. Each
 * builder writes one line per field as a bold resource label, the value and a trailing <br/> tag,
 * so the caption is read as simple markup. The network builders also take the relay's containers
 * version, which only controls whether a slot number is added to the interface line.
 */
using System;
using System.Text;
using Nevron.UI;
using Jalmenex.ExternalInterfaces;
using Jalmenex.General;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.Models;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariableListPanel
{
    /// <summary>
    /// Фабрика подсказок для таблицы переменных.
    /// </summary>
    internal sealed class TooltipFactory
    {
        /// <summary>
        /// Создать подсказку для переменной.
        /// </summary>
        /// <param name="variableInfo"> переменная. </param>
        /// <param name="containersVersion"> Версия программируемого реле. </param>
        public NTooltipInfo CreateByVariable(BaseVariableInfo variableInfo, int containersVersion)
        {
            // A null variable is rejected before any tooltip is created.
            if (variableInfo == null)
            {
                throw new ArgumentNullException(nameof(variableInfo));
            }
            var tooltipInfo = new NTooltipInfo();

            // The arms are tested from top to bottom, so an object matching more than one pattern
            // gets the text of the first match. Any class not listed gives an empty caption rather
            // than an exception.
            var descriptor = variableInfo switch
            {
                ServiceVariableInfo serviceVariableInfo =>
                    GetServiceVariableDescriptor(serviceVariableInfo),
                NetworkVariableInfo networkVariableInfo =>
                    GetNetworkVariableDescriptor(networkVariableInfo, containersVersion),
                RemoteNetworkVariableInfo remoteNetworkVariableInfo =>
                    GetRemoteNetworkVariableDescriptor(remoteNetworkVariableInfo, containersVersion),
                VariableInfo info =>
                    GetVariableDescriptor(info),
                ArrayVariableInfo arrayVariableInfo =>
                    GetArrayVariableDescriptor(arrayVariableInfo),
                ArrayElementVariableInfo arrayElementVariableInfo =>
                    GetArrayElementVariableDescriptor(arrayElementVariableInfo),
                _ => string.Empty,
            };

            tooltipInfo.CaptionText = descriptor;
            return tooltipInfo;
        }

        /// <summary>
        /// Plain variables get the fullest description: name, type, retain flag, default value,
        /// whether the project uses it, and comment.
        /// </summary>
        private static string GetVariableDescriptor(BaseVariableInfo variableInfo)
        {
            var descriptor = new StringBuilder();

            var booleanTypeConverter = new BooleanTypeConverter();

            descriptor.AppendLine($"<b>{Resources.String538}:</b> {variableInfo.NameVariable}<br/>");
            descriptor.AppendLine($"<b>{Resources.VariableType}:</b> {variableInfo.TypeVariable.ToDisplayName()}<br/>");
            // The converter turns each boolean flag into display text instead of printing the raw
            // True or False.
            descriptor.AppendLine($"<b>{Resources.String346}:</b> {booleanTypeConverter.ConvertTo(variableInfo.IsRetain, typeof(string))}<br/>");
            descriptor.AppendLine($"<b>{Resources.String260}:</b> {variableInfo.DefaultValue}<br/>");
            descriptor.AppendLine($"<b>{Resources.String544}:</b> {booleanTypeConverter.ConvertTo(variableInfo.IsUsedInProject, typeof(string))}<br/>");
            descriptor.AppendLine($"<b>{Resources.String46}:</b> {variableInfo.Comment}<br/>");

            return descriptor.ToString();
        }

        /// <summary>
        /// Arrays have no default value line, and their type is written as the array ranges
        /// followed by the element type's display name.
        /// </summary>
        private static string GetArrayVariableDescriptor(ArrayVariableInfo variableInfo)
        {
            var descriptor = new StringBuilder();

            var booleanTypeConverter = new BooleanTypeConverter();

            descriptor.AppendLine($"<b>{Resources.String538}:</b> {variableInfo.NameVariable}<br/>");
            // The element type comes from ArrayType, not from TypeVariable, so the line describes
            // what each element holds.
            descriptor.AppendLine($"<b>{Resources.VariableType}:</b> {variableInfo.ArrayType.GetRangesAsString()} {variableInfo.ArrayType.ElementType.ToDisplayName()}<br/>");
            descriptor.AppendLine($"<b>{Resources.String346}:</b> {booleanTypeConverter.ConvertTo(variableInfo.IsRetain, typeof(string))}<br/>");
            descriptor.AppendLine($"<b>{Resources.String544}:</b> {booleanTypeConverter.ConvertTo(variableInfo.IsUsedInProject, typeof(string))}<br/>");
            descriptor.AppendLine($"<b>{Resources.String46}:</b> {variableInfo.Comment}<br/>");

            return descriptor.ToString();
        }

        /// <summary>
        /// Array elements show a default value but no retain line, unlike whole arrays, which show
        /// retain but no default value.
        /// </summary>
        private static string GetArrayElementVariableDescriptor(BaseVariableInfo variableInfo)
        {
            var descriptor = new StringBuilder();
            var booleanTypeConverter = new BooleanTypeConverter();

            descriptor.AppendLine($"<b>{Resources.String538}:</b> {variableInfo.NameVariable}<br/>");
            descriptor.AppendLine($"<b>{Resources.VariableType}:</b> {variableInfo.TypeVariable.ToDisplayName()}<br/>");
            descriptor.AppendLine($"<b>{Resources.String260}:</b> {variableInfo.DefaultValue}<br/>");
            descriptor.AppendLine($"<b>{Resources.String544}:</b> {booleanTypeConverter.ConvertTo(variableInfo.IsUsedInProject, typeof(string))}<br/>");
            descriptor.AppendLine($"<b>{Resources.String46}:</b> {variableInfo.Comment}<br/>");

            return descriptor.ToString();
        }

        /// <summary>
        /// Service variables show only their name and type.
        /// </summary>
        private static string GetServiceVariableDescriptor(ServiceVariableInfo variableInfo)
        {
            var descriptor = new StringBuilder();

            descriptor.AppendLine($"<b>{Resources.ServiceVariable}:</b> {variableInfo.NameVariable}<br/>");
            descriptor.AppendLine($"<b>{Resources.VariableType}:</b> {variableInfo.TypeVariable.ToDisplayName()}<br/>");

            return descriptor.ToString();
        }

        /// <summary>
        /// The interface for these variables is always printed as RS - 485 in slave mode. Register
        /// and comment come from different objects: the register from the info, the comment from
        /// its VariableModel.
        /// </summary>
        private static string GetNetworkVariableDescriptor(NetworkVariableInfo variableInfo, int containersVersion)
        {
            var device = variableInfo.VariableModel.DeviceModelInfo;

            var descriptor = new StringBuilder();
            descriptor.AppendLine($"<b>{Resources.NetworkVariable}:</b> {variableInfo.NameVariable}<br/>");
            // The slot text is placed between the interface name and the mode, so with an old
            // containers version the line reads "RS - 485, <slot>, <slave>".
            descriptor.AppendLine($"<b>{Resources.Interface}:</b> RS - 485{GetSlotNumberInfo(containersVersion, device.GetSlotNumber())}, {Resources.Slave}<br/>");
            descriptor.AppendLine($"<b>{Resources.VariableType}:</b> {variableInfo.TypeVariable.ToDisplayName()}<br/>");
            descriptor.AppendLine($"<b>{Resources.String567}:</b> {variableInfo.AddressRegister}<br/>");

            // A bit address only matters for Bool variables, which are stored in a single bit of
            // the register.
            if (variableInfo.TypeVariable == VariableType.Bool)
            {
                descriptor.AppendLine($"<b>{Resources.String568}:</b> {variableInfo.AddressBit}<br/>");
            }

            descriptor.AppendLine($"<b>{Resources.String46}:</b> {variableInfo.VariableModel.Comment}<br/>");

            return descriptor.ToString();
        }

        /// <summary>
        /// The local functions below all read the captured interfaceType. A RemoteDevice interface
        /// removes the master suffix, the device name and the bit address, and shortens the read
        /// and write function names to a yes or no answer.
        /// </summary>
        private static string GetRemoteNetworkVariableDescriptor(RemoteNetworkVariableInfo variableInfo, int containersVersion)
        {
            var variableModel = variableInfo.VariableModel;
            var device = variableModel.DeviceModelInfo;
            var interfaceType = device.GetInterfaceType();

            string GetInterfaceName()
            {
                // Unknow is shown as RS - 485. Every other interface value is shown by its enum
                // name.
                return interfaceType == InterfaceType.Unknow ? "RS - 485" : interfaceType.ToString();
            }

            string GetInterfaceMode()
            {
                return interfaceType == InterfaceType.RemoteDevice
                    ? string.Empty
                    : $", {Resources.Master}";
            }

            bool ShouldShowDeviceName()
            {
                return interfaceType != InterfaceType.RemoteDevice;
            }

            bool ShouldShowBitAddress()
            {
                // The bit line needs both conditions: the variable must be Bool and the interface
                // must not be RemoteDevice.
                return variableModel.Type == VariableType.Bool && interfaceType != InterfaceType.RemoteDevice;
            }

            string GetReadFunctionName()
            {
                // For a remote device the exact read function is not shown; only whether one is
                // configured, giving the String175 resource or Resources.No.
                if (interfaceType == InterfaceType.RemoteDevice)
                {
                    return variableModel.ReadFunction != Rs485ReadFunction.NotConfigurated
                        ? Resources.String175
                        : Resources.No;
                }

                // For other interfaces the enum's description text is shown, including for
                // NotConfigurated.
                return variableModel.ReadFunction.GetDescription();
            }

            string GetWriteFunctionName()
            {
                if (interfaceType == InterfaceType.RemoteDevice)
                {
                    return variableModel.WriteFunction != Rs485WriteFunction.NotConfigurated
                        ? Resources.String175
                        : Resources.No;
                }

                return variableModel.WriteFunction.GetDescription();
            }

            var descriptor = new StringBuilder();

            descriptor.AppendLine($"<b>{Resources.NetworkVariable}:</b> {variableInfo.NameVariable}<br/>");
            // The interface line combines three parts. For example, an Unknow interface with
            // containers version 1 and slot index 0 gives "RS - 485", then the slot text for slot
            // 1, then ", <master>".
            descriptor.AppendLine($"<b>{Resources.Interface}:</b> {GetInterfaceName()}{GetSlotNumberInfo(containersVersion, device.GetSlotNumber())}{GetInterfaceMode()}<br/>");
            if (ShouldShowDeviceName())
            {
                // The device is named together with its address so that devices with the same name
                // can be told apart.
                descriptor.AppendLine($"<b>{Resources.DeviceName}:</b> {device.Name}, {device.Address}<br/>");
            }

            descriptor.AppendLine($"<b>{Resources.VariableType}:</b> {variableInfo.TypeVariable.ToDisplayName()}<br/>");
            descriptor.AppendLine($"<b>{Resources.ReadFunction}:</b> {GetReadFunctionName()}<br/>");
            descriptor.AppendLine($"<b>{Resources.WriteFunction}:</b> {GetWriteFunctionName()}<br/>");
            descriptor.AppendLine($"<b>{Resources.String567}:</b> {variableModel.Register}<br/>");
            if (ShouldShowBitAddress())
            {
                descriptor.AppendLine($"<b>{Resources.String568}:</b> {variableModel.Bit}<br/>");
            }

            descriptor.AppendLine($"<b>{Resources.String46}:</b> {variableModel.Comment}<br/>");

            return descriptor.ToString();
        }

        /// <summary>
        /// Slot text is only added when the containers version is below 2; versions 2 and above get
        /// an empty string, so nothing is inserted.
        /// </summary>
        private static string GetSlotNumberInfo(int containersVersion, int slotIndex)
        {
            if (containersVersion < 2)
            {
                // The slot index is zero-based, and one is added for display: index 0 is formatted
                // into SlotWithNumber as 1. The leading comma separates it from the interface
                // name.
                return $", {string.Format(Resources.SlotWithNumber, slotIndex + 1)}";
            }
            else
            {
                return string.Empty;
            }
        }
    }
}
