using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;
using System;
using System.Collections.Generic;

namespace ProgramRelayFBD.DomainLayer.VariableDescriptors
{
    /// <summary>
    /// Placeholder for a network variable that has not been resolved yet. Every member throws
    /// ObjeсtWasNotResolvedException, so callers must resolve the reference before they read or
    /// write anything through it.
    /// </summary>
    public sealed class NotResolvedRs485VariableInfo : IRs485VariableInfo
    {
        private NotResolvedRs485VariableInfo()
        {
        }

        /// <summary>
        /// Single shared instance; the private constructor stops any other copy from being made.
        /// </summary>
        public static IRs485VariableInfo Instance { get; } = new NotResolvedRs485VariableInfo();

        public IEnumerable<IVariableDescriptor> GetVariableDescriptors()
        {
            throw new ObjeсtWasNotResolvedException();
        }

        public void SetVariableDescriptor(string propertyName, IVariableDescriptor variableDescriptor)
        {
            throw new ObjeсtWasNotResolvedException();
        }

        public Rs485ReadFunction ReadFunction
        {
            get { throw new ObjeсtWasNotResolvedException(); }
            set { throw new ObjeсtWasNotResolvedException(); }
        }

        public Rs485WriteFunction WriteFunction
        {
            get { throw new ObjeсtWasNotResolvedException(); }
            set { throw new ObjeсtWasNotResolvedException(); }
        }

        public VariableType Type
        {
            get { throw new ObjeсtWasNotResolvedException(); }
            set { throw new ObjeсtWasNotResolvedException(); }
        }

        public uint Register
        {
            get { throw new ObjeсtWasNotResolvedException(); }
            set { throw new ObjeсtWasNotResolvedException(); }
        }

        public uint Bit
        {
            get { throw new ObjeсtWasNotResolvedException(); }
            set { throw new ObjeсtWasNotResolvedException(); }
        }

        public string Comment
        {
            get { throw new ObjeсtWasNotResolvedException(); }
            set { throw new ObjeсtWasNotResolvedException(); }
        }

        public IModbusDevice DeviceModelInfo
        {
            get { throw new ObjeсtWasNotResolvedException(); }
            set { throw new ObjeсtWasNotResolvedException(); }
        }

        public Guid VariableId
        {
            get { throw new ObjeсtWasNotResolvedException(); }
            set { throw new ObjeсtWasNotResolvedException(); }
        }

        public string Name
        {
            get { throw new ObjeсtWasNotResolvedException(); }
            set { throw new ObjeсtWasNotResolvedException(); }
        }

        public int GetRegisterCount()
        {
            throw new ObjeсtWasNotResolvedException();
        }

        public VariableType GetRealVariableType()
        {
            throw new ObjeсtWasNotResolvedException();
        }

        public IModbusDeviceVariable Clone()
        {
            throw new ObjeсtWasNotResolvedException();
        }
    }
}
