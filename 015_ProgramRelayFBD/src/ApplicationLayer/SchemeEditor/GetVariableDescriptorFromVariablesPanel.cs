/*
 * Builds an HTML-like text description of a variable for display. GetByVariable picks a builder by
 * the variable's runtime type, and each builder appends one bold label and value per entry, ending
 * each with <br/> and a newline. Labels come from localized resources. Network variables also
 * report the RS-485 slot and role, and remote ones add device and read/write function details.
 */
using System.Text;
using Jalmenex.General;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.Models;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor
{
  internal sealed class GetVariableDescriptorFromVariablesPanel : IGetVariableDescriptorService
  {
    public string GetByVariable(BaseVariableInfo variableInfo)
    {
      // Arms are tried top to bottom and the first matching type wins, so their order decides
      // which builder a derived type gets; null or any other subtype falls to the discard and
      // yields an empty string.
      return variableInfo switch
      {
        ServiceVariableInfo serviceVariableInfo => GetServiceVariableDescriptor(serviceVariableInfo),
        NetworkVariableInfo networkVariableInfo => GetNetworkVariableDescriptor(networkVariableInfo),
        RemoteNetworkVariableInfo remoteNetworkVariableInfo => GetRemoteNetworkVariableDescriptor(remoteNetworkVariableInfo),
        VariableInfo info => GetVariableDescriptor(info),
        _ => string.Empty
      };
    }

    /// <summary>
    /// Plain variables show name, display type, retain flag, default value, usage flag and comment;
    /// the two flags go through the converter rather than bool.ToString.
    /// </summary>
    private static string GetVariableDescriptor(BaseVariableInfo variableInfo)
    {
      var stringBuilder = new StringBuilder();
      var converter = new BooleanTypeConverter();
      stringBuilder.AppendLine("<b>" + Resources.String538 + ":</b> " + variableInfo.NameVariable + "<br/>");
      stringBuilder.AppendLine("<b>" + Resources.String195 + ":</b> " + variableInfo.TypeVariable.ToDisplayName() + "<br/>");
      stringBuilder.AppendLine($"<b>{Resources.String346}:</b> {converter.ConvertTo(variableInfo.IsRetain, typeof(string))}<br/>");
      stringBuilder.AppendLine($"<b>{Resources.String260}:</b> {variableInfo.DefaultValue}<br/>");
      stringBuilder.AppendLine($"<b>{Resources.String544}:</b> {converter.ConvertTo(variableInfo.IsUsedInProject, typeof(string))}<br/>");
      stringBuilder.AppendLine("<b>" + Resources.String46 + ":</b> " + variableInfo.Comment + "<br/>");
      return stringBuilder.ToString();
    }
    
    /// <summary>
    /// Service variables show only their name and type.
    /// </summary>
    private static string GetServiceVariableDescriptor(ServiceVariableInfo variableInfo)
    {
      var stringBuilder = new StringBuilder();
      stringBuilder.AppendLine("<b>" + Resources.ServiceVariable + ":</b> " + variableInfo.NameVariable + "<br/>");
      stringBuilder.AppendLine("<b>" + Resources.String195 + ":</b> " + variableInfo.TypeVariable.ToDisplayName() + "<br/>");
      return stringBuilder.ToString();
    }

    /// <summary>
    /// The interface line ends with the Slave label, and register and bit come from the info object
    /// itself, while the comment is read from the underlying VariableModel.
    /// </summary>
    private string GetNetworkVariableDescriptor(NetworkVariableInfo variableInfo)
    {
      var deviceInfo = variableInfo.VariableModel.DeviceModelInfo;
      var stringBuilder = new StringBuilder();
      stringBuilder.AppendLine("<b>" + Resources.NetworkVariable + ":</b> " + variableInfo.NameVariable + "<br/>");
      // The slot is shown one higher than GetSlotNumber returns, so 0 displays as slot 1.
      stringBuilder.AppendLine("<b>" + Resources.Interface + ":</b> RS - 485, " + string.Format(Resources.SlotWithNumber, deviceInfo.GetSlotNumber() + 1) + ", " + Resources.Slave + "<br/>");
      stringBuilder.AppendLine("<b>" + Resources.String195 + ":</b> " + variableInfo.TypeVariable.ToDisplayName() + "<br/>");
      stringBuilder.AppendLine($"<b>{Resources.String567}:</b> {variableInfo.AddressRegister}<br/>");
      stringBuilder.AppendLine($"<b>{Resources.String568}:</b> {variableInfo.AddressBit}<br/>");
      stringBuilder.AppendLine("<b>" + Resources.String46 + ":</b> " + variableInfo.VariableModel.Comment + "<br/>");
      return stringBuilder.ToString();
    }

    /// <summary>
    /// Remote variables take register, bit, read/write functions and comment from the VariableModel
    /// and add the device's name and address; the interface line ends with the Master label.
    /// </summary>
    private string GetRemoteNetworkVariableDescriptor(RemoteNetworkVariableInfo variableInfo)
    {
      var netVariable = variableInfo.VariableModel;
      var deviceInfo = netVariable.DeviceModelInfo;
      var stringBuilder = new StringBuilder();
      stringBuilder.AppendLine("<b>" + Resources.NetworkVariable + ":</b> " + variableInfo.NameVariable + "<br/>");
      stringBuilder.AppendLine("<b>" + Resources.Interface + ":</b> RS - 485, " + string.Format(Resources.SlotWithNumber, deviceInfo.GetSlotNumber() + 1) + ", " + Resources.Master + "<br/>");
      stringBuilder.AppendLine($"<b>{Resources.DeviceName}:</b> {deviceInfo.Name}, {deviceInfo.Address}<br/>");
      stringBuilder.AppendLine("<b>" + Resources.String195 + ":</b> " + variableInfo.TypeVariable.ToDisplayName() + "<br/>");
      stringBuilder.AppendLine($"<b>{Resources.ReadFunction}:</b> {netVariable.ReadFunction}<br/>");
      stringBuilder.AppendLine($"<b>{Resources.WriteFunction}:</b> {netVariable.WriteFunction}<br/>");
      stringBuilder.AppendLine($"<b>{Resources.String567}:</b> {netVariable.Register}<br/>");
      stringBuilder.AppendLine($"<b>{Resources.String568}:</b> {netVariable.Bit}<br/>");
      stringBuilder.AppendLine("<b>" + Resources.String46 + ":</b> " + netVariable.Comment + "<br/>");
      return stringBuilder.ToString();
    }
  }
}
