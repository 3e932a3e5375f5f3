/*
 * Immutable holder that pairs a named device parameter and its numeric address with the
 * description node and descriptor section it belongs to. Values are stored as given, without null
 * checks.
 */
using Jalmenex.DeviceContainersVer2;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master;

public class NodeByDeviceParameter {
    public const string Address = "Address";
    public const string IpAddress = "IpAddress";
    public string ParameterName { get; }
    public int ParameterAddress { get; }
    public DescriptionItem Node { get; }
    public DescriptionItem DescriptorSection { get; }

    public NodeByDeviceParameter(string parameterName, int parameterAddress, DescriptionItem node, DescriptionItem descriptorSection) {
        ParameterName = parameterName;
        ParameterAddress = parameterAddress;
        Node = node;
        DescriptorSection = descriptorSection;
    }
}
