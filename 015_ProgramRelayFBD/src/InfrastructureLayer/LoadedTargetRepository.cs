/*
 * Holds the loaded device targets keyed by their dev value. It finds them by that value or by
 * group name, and can return the special "macro" target or all the others.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProgramRelayFBD.DomainLayer;

namespace ProgramRelayFBD.InfrastructureLayer
{
	public sealed class LoadedTargetRepository : ILoadedTargetRepository
	{
		/// <summary>
		/// Keys are the targets' dev values as given; keys are compared ignoring case, so
		/// lookups find them whatever their case.
		/// </summary>
		private readonly Dictionary<string, IDeviceTarget> _deviceTargets = new Dictionary<string, IDeviceTarget>(StringComparer.OrdinalIgnoreCase);

		public void AddTarget(IDeviceTarget target)
		{
			// Dictionary.Add throws when a target with the same dev value, in any case, is already
			// stored.
			_deviceTargets.Add(target.GetDevParameterValue(), target);
		}

		public IDeviceTarget GetMacroTarget()
		{
			return GetTarget("macro");
		}

		public IDeviceTarget GetTarget(string devParameterValue)
		{
			if (!_deviceTargets.TryGetValue(devParameterValue.ToLowerInvariant(), out var target))
			{
				return null;
			}

			return target;
		}

		public IEnumerable<IDeviceTarget> GetAllTargetsButMacro()
		{
			// This comparison is ordinal, so only a dev value of exactly "macro" in lower case is
			// left out.
			return _deviceTargets.Values.Where(item => !string.Equals(item.GetDevParameterValue(), "macro", StringComparison.Ordinal));
		}

		public IEnumerable<IDeviceTarget> GetTargetsByGroupName(string groupName)
		{
			return _deviceTargets.Values.Where(item => string.Equals(groupName, item.GroupName, StringComparison.OrdinalIgnoreCase));
		}
	}
}
