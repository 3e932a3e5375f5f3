/*
 * Supplies one shared, empty ITypeDescriptorContext for calls that need a context but have none.
 * The private constructor allows only the static Insance object. Container, Instance,
 * PropertyDescriptor and GetService all return null, and the change notifications do nothing.
 */
using System;
using System.ComponentModel;

namespace ProgramRelayFBD.DomainLayer
{
    internal sealed class EmptyTypeDescriptorContext
        : ITypeDescriptorContext
    {
        private EmptyTypeDescriptorContext()
        {
        }

        #region Properties

        public static ITypeDescriptorContext Insance { get; } = new EmptyTypeDescriptorContext();
        #endregion


        #region ITypeDescriptorContext Members

        public IContainer Container
        {
            get
            {
                return default!;
            }
        }

        public object Instance
        {
            get
            {
                return default!;
            }
        }

        public PropertyDescriptor PropertyDescriptor
        {
            get
            {
                return default!;
            }
        }

        public object GetService(
            Type serviceType)
        {
            return default!;
        }

        /// <summary>
        /// Returning false reports to the caller that the component may not be changed through this
        /// context.
        /// </summary>
        public bool OnComponentChanging()
        {
            return false;
        }

        public void OnComponentChanged()
        {
        }
        #endregion
    }
}
