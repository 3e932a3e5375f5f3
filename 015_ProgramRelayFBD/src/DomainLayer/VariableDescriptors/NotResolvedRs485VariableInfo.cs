/*
 * Represents an RS-485 variable whose target is not yet known, as one shared object. Because the
 * constructor is private, Instance is the only object of this class. Code can therefore detect the
 * unresolved state by comparing a reference with Instance, rather than by calling a member and
 * catching the exception.
 */
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;
using System;
using System.Collections.Generic;

namespace ProgramRelayFBD.DomainLayer.VariableDescriptors
{
    /// <summary>
    /// Placeholder for a network variable that has not been resolved yet. Every member throws
    /// ObjectWasNotResolvedException, so callers must resolve the reference before they read or
    /// write anything through it.
    /// </summary>
    public sealed class NotResolvedRs485VariableInfo : IRs485VariableInfo
    {
        /// <summary>
        /// Private so that no second unresolved object can exist besides Instance.
        /// </summary>
        private NotResolvedRs485VariableInfo()
        {
        }

        /// <summary>
        /// Exposed as the interface type, so callers hold it exactly where a resolved
        /// IRs485VariableInfo would otherwise go.
        /// </summary>
        public static IRs485VariableInfo Instance { get; } = new NotResolvedRs485VariableInfo();

        public IEnumerable<IVariableDescriptor> GetVariableDescriptors()
        {
            throw new ObjectWasNotResolvedException();
        }

        /// <summary>
        /// Setting a descriptor also throws, so this object cannot be completed in place and must
        /// be replaced by a resolved object.
        /// </summary>
        public void SetVariableDescriptor(string propertyName, IVariableDescriptor variableDescriptor)
        {
            throw new ObjectWasNotResolvedException();
        }

        /// <summary>
        /// Setters throw as well as getters, so even assigning a read or write function needs the
        /// resolved variable first.
        /// </summary>
        public Rs485ReadFunction ReadFunction
        {
            get { throw new ObjectWasNotResolvedException(); }
            set { throw new ObjectWasNotResolvedException(); }
        }

        public Rs485WriteFunction WriteFunction
        {
            get { throw new ObjectWasNotResolvedException(); }
            set { throw new ObjectWasNotResolvedException(); }
        }

        public VariableType Type
        {
            get { throw new ObjectWasNotResolvedException(); }
            set { throw new ObjectWasNotResolvedException(); }
        }

        public uint Register
        {
            get { throw new ObjectWasNotResolvedException(); }
            set { throw new ObjectWasNotResolvedException(); }
        }

        public uint Bit
        {
            get { throw new ObjectWasNotResolvedException(); }
            set { throw new ObjectWasNotResolvedException(); }
        }

        public string Comment
        {
            get { throw new ObjectWasNotResolvedException(); }
            set { throw new ObjectWasNotResolvedException(); }
        }

        public IModbusDevice DeviceModelInfo
        {
            get { throw new ObjectWasNotResolvedException(); }
            set { throw new ObjectWasNotResolvedException(); }
        }

        /// <summary>
        /// Even the identifier is unavailable, so unresolved variables cannot be looked up or
        /// matched by id through this object.
        /// </summary>
        public Guid VariableId
        {
            get { throw new ObjectWasNotResolvedException(); }
            set { throw new ObjectWasNotResolvedException(); }
        }

        public string Name
        {
            get { throw new ObjectWasNotResolvedException(); }
            set { throw new ObjectWasNotResolvedException(); }
        }

        /// <summary>
        /// Register counting throws too, so code that totals registers over several variables fails
        /// on the first unresolved one.
        /// </summary>
        public int GetRegisterCount()
        {
            throw new ObjectWasNotResolvedException();
        }

        public VariableType GetRealVariableType()
        {
            throw new ObjectWasNotResolvedException();
        }

        /// <summary>
        /// Cloning throws instead of returning a copy, so an unresolved variable cannot be
        /// duplicated into a device.
        /// </summary>
        public IModbusDeviceVariable Clone()
        {
            throw new ObjectWasNotResolvedException();
        }
    }
}
