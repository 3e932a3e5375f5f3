/*
 * Holds a device's metadata: the shared component fields from ComponentMetaDataBase plus a list of
 * register variables. It can be built empty, from a variable sequence, or from a
 * DeviceMetaDataSnapshot. CreateSnapshot turns it back into a snapshot for storing.
 */
using System.Collections.Generic;
using System.Drawing;
using Jalmenex.ExternalInterfaces;
using Jalmenex.General;
using System.Linq;

namespace Jalmenex.DeviceTemplates.DomainLayer
{
    public class DeviceMetaData : ComponentMetaDataBase
    {
        private readonly List<DeviceMetaDataVariable> _variables;
        public override ComponentTypesEnum Type => ComponentTypesEnum.Device;

        /// <summary>
        /// Returns the live list, so adding or removing items changes this metadata directly.
        /// </summary>
        public List<DeviceMetaDataVariable> Variables => _variables;

        public DeviceMetaData() : base()
        {
            _variables = new List<DeviceMetaDataVariable>();
            Image = Properties.Resources.netDevice64;
        }
        
        /// <summary>
        /// Metadata of a device with the given variables, as a stored template is read back.
        /// </summary>
        public DeviceMetaData(IEnumerable<DeviceMetaDataVariable> variables) : this()
        {
            _variables.AddRange(variables);
        }

        /// <summary>
        /// The snapshot's array is copied into a new list, but the variable objects are shared with
        /// the snapshot. The default icon is used only when the base constructor left Image null.
        /// </summary>
        public DeviceMetaData(DeviceMetaDataSnapshot snapshot) : base(snapshot.ComponentMetaData)
        {
            _variables = snapshot.Variables.ToList();
            // ReSharper disable once ConditionIsAlwaysTrueOrFalse
            // ReSharper disable once HeuristicUnreachableCode
            Image ??= Properties.Resources.netDevice64;
        }

        public DeviceMetaDataSnapshot CreateSnapshot()
        {
            // The snapshot constructor copies each variable, so later edits here do not reach the
            // snapshot.
            return new DeviceMetaDataSnapshot(
                CreateMetaDataSnapshot(),
                _variables);
        }
    }
}
