/*
 * Represents the password settings page as a model with no parent, no children, no device
 * parameters and no pending changes. It passes container creation, together with itself, to the
 * injected factory.
 */
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using System;
using System.Collections.Generic;

namespace PasswordModule.DomainLayer.Entities
{
    internal class PasswordSettingsModel : IModelInfo
    {
        private readonly INodeContainerFactory _factory;

        public PasswordSettingsModel(INodeContainerFactory nodeContainerFactory)
        {
            _factory = nodeContainerFactory ?? throw new ArgumentNullException(nameof(nodeContainerFactory));

            ParentModelInfo = null;
        }

        /// <summary>
        /// Assignments to IsModified are discarded, so the page never reports unsaved changes.
        /// </summary>
        public bool IsModified { get => false; set { } }
        public IModelInfo ParentModelInfo { get; }

        public INodeContainer CreateNodeContainer(IModuleHost host)
        {
            return _factory.CreateNodeContainer(this, host);
        }

        public IEnumerable<IParameter> GetDeviceParameters(IDeviceParameterFactory parameterFactory)
        {
            yield break;
        }

        public IList<IModelInfo> GetModelChildren()
        {
            return new List<IModelInfo>();
        }
    }
}
