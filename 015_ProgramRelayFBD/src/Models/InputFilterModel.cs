/*
 * Holds the filter time of an input as a string and hands it to the device as a single byte-typed
 * parameter. Writing ValueTime raises IsModified, and because the flag is not serialized, a
 * deserialized model starts unmodified.
 */
using System;
using System.Collections.Generic;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.Factories;

namespace ProgramRelayFBD.Models
{
    [Serializable]
    internal sealed class InputFilterModel : IModelInfo
    {
        /// <summary>
        /// Starts at the default "20"; a deserialized model carries its stored value instead.
        /// </summary>
        private string _valueTime = DefaultValueTime;
        internal const string DefaultValueTime = "20";

        [NonSerialized]
        private bool _isModified;

        internal string ValueTime
        {
            get => _valueTime;
            set
            {
                _valueTime = value;
                IsModified = true;
            }
        }

        public bool IsModified
        {
            get => _isModified;
            set => _isModified = value;
        }

        public IModelInfo ParentModelInfo => null;

        public INodeContainer CreateNodeContainer(IModuleHost host) => EmptyPresenterFactory.Instance.CreateNodeContainer(this, host);

        public IList<IModelInfo> GetModelChildren()
        {
            return new IModelInfo[0];
        }

        public IEnumerable<IParameter> GetDeviceParameters(IDeviceParameterFactory parameterFactory)
        {
            yield return GetFilterParameter();
        }

        internal Parameter GetFilterParameter()
        {
            // The string is assigned unchanged, and no range check against byte is made here.
            return new Parameter("d.Cnt", typeof(byte))
            {
                Value = _valueTime
            };
        }
    }
}
