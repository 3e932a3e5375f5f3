/*
 * Stands in for a device module model that has not been resolved yet, and can be stored wherever
 * an IDeviceModuleModelInfo is expected. Every property getter, setter and method throws
 * ObjectWasNotResolvedException. The constructor is private, so Instance is the only object of
 * this type, and code can recognise the placeholder by reference or by type check. It must be
 * replaced with the real model before anything is read from it, even UniqueId or Name.
 */
using System;
using System.Collections.Generic;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD.DomainLayer.ExtensionModules
{
    /// <summary>
    /// Представляет модель еще неразрешенного интерфейсного модуля
    /// <remarks>
    /// Необходимый временный <see cref="IDeviceModuleModelInfo"/> который представляет 
    /// нужный нам объект до момента когда это реально нужно
    /// </remarks>
    /// </summary>
    public sealed class NotResolvedDeviceModuleModel : IDeviceModuleModelInfo
    {
        /// <summary>
        /// Единственный экземпляр класса <see cref="NotResolvedDeviceModuleModel"/>
        /// </summary>
        public static IDeviceModuleModelInfo Instance { get; } = new NotResolvedDeviceModuleModel();

        /// <summary>
        /// The constructor is private so that the static Instance stays the one placeholder object.
        /// </summary>
        private NotResolvedDeviceModuleModel()
        {
        }

        /// <inheritdoc/>
        public bool IsModified
        {
            // Even reading the modified flag throws, so any walk over models that reads this flag
            // fails on the placeholder unless it has been replaced first.
            get => throw new ObjectWasNotResolvedException();
            set => throw new ObjectWasNotResolvedException();
        }

        /// <inheritdoc/>
        public IModelInfo ParentModelInfo => throw new ObjectWasNotResolvedException();

        /// <inheritdoc/>
        public INodeContainer CreateNodeContainer(IModuleHost host) => throw new ObjectWasNotResolvedException();

        /// <inheritdoc/>
        public IList<IModelInfo> GetModelChildren() => throw new ObjectWasNotResolvedException();

        /// <inheritdoc/>
        public IEnumerable<IParameter> GetDeviceParameters(IDeviceParameterFactory parameterFactory) =>
            throw new ObjectWasNotResolvedException();

        /// <inheritdoc/>
        public Guid UniqueId => throw new ObjectWasNotResolvedException();

        /// <inheritdoc/>
        public string Name => throw new ObjectWasNotResolvedException();

        /// <inheritdoc/>
        public string HardwareDev => throw new ObjectWasNotResolvedException();

        /// <inheritdoc/>
        public uint SlotNumber
        {
            // Assigning a slot number throws as well, so a slot change cannot be recorded on the
            // placeholder.
            get => throw new ObjectWasNotResolvedException();
            set => throw new ObjectWasNotResolvedException();
        }

        /// <inheritdoc/>
        public List<Guid> InputIdentificators => throw new ObjectWasNotResolvedException();

        /// <inheritdoc/>
        public List<Guid> OutputIdentificators => throw new ObjectWasNotResolvedException();
    }
}
