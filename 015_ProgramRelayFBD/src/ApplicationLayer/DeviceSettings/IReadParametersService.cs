/*
 * An asynchronous read driven by a TreeNodeEx, with the IDevice and the IDeviceSettingsPresenter
 * supplied on each call.
 */
using System.Threading.Tasks;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.ApplicationLayer.Series200.DeviceSettings;

namespace ProgramRelayFBD.ApplicationLayer.DeviceSettings;

public interface IReadParametersService
{
    Task ReadByTreeNode(TreeNodeEx treeNode, IDevice device, IDeviceSettingsPresenter deviceSettingsPresenter);
}
