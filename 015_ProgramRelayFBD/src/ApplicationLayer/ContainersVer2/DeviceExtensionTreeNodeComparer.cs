/*
 * Orders device-extension tree nodes by the SlotNumber of the module model that the dictionary
 * maps to each node's ParamsContainer. When either object is not a TreeNodeEx, it falls back to
 * the base comparer.
 */
using System.Collections.Generic;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
	internal sealed class DeviceExtensionTreeNodeComparer : NLightUIItemComparer
	{
		private readonly IDictionary<INodeContainer, IDeviceModuleModelInfo> _modulesDictionary;

		public DeviceExtensionTreeNodeComparer(IDictionary<INodeContainer, IDeviceModuleModelInfo> modulesDictionary)
		{
			_modulesDictionary = modulesDictionary;
		}

		public override int Compare(object o1, object o2)
		{
			var node1 = o1 as TreeNodeEx;
			var node2 = o2 as TreeNodeEx;

			if (node1 == null || node2 == null) return base.Compare(o1, o2);

			// The dictionary indexer throws KeyNotFoundException when a node's container has no
			// model entry.
			var model1 = _modulesDictionary[node1.ParamsContainer];
			var model2 = _modulesDictionary[node2.ParamsContainer];
			return model1.SlotNumber.CompareTo(model2.SlotNumber);
		}
	}
}
