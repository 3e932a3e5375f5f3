/*
 * Stands for one kind of extension module, keyed by its hardware name, and makes a
 * DeviceModuleModel for a slot plus that model's tree node container. The host given to Initialize
 * is passed to every node container made later, so calling Initialize first lets the nodes get the
 * host's context commands. Without a name, the hardware name is used as the display name.
 */
using System;
using System.Drawing;
using Jalmenex.DeviceModules.Models;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.BoundaryObjects;
using Jalmenex.ExternalInterfaces.Interfaces;

namespace Jalmenex.DeviceModules
{
    /// <summary>
    /// Модуль расширения одного типа: создает модель модуля в слоте и ее узел. Равен строке с его
    /// аппаратным именем (Dev), без учета регистра.
    /// </summary>
    public sealed class DeviceModule : IModule, IEquatable<string>
    {
        private readonly string _hardwareDev;
        private readonly string _name;
        private IModuleHost _host;

        public DeviceModule(string hardwareDev, string name)
        {
            _hardwareDev = hardwareDev ?? throw new ArgumentNullException(nameof(hardwareDev));
            _name = name ?? hardwareDev;
        }

        public void Initialize(IModuleHost host)
        {
            _host = host;
        }

        public IModelInfo CreateModel(DeviceInfo deviceInfo)
        {
            // The int slot is cast to uint. Under an unchecked context, a slot of -1 becomes
            // 4294967295.
            return new DeviceModuleModel(_hardwareDev, _name, (uint)deviceInfo.SlotNumber);
        }

        public INodeContainer CreateNodeContainer(IModelInfo model = null)
        {
            // Without a model, a fresh model for slot 0 is made, and it gets a new Guid on each
            // call.
            return (model ?? CreateModel(new DeviceInfo(0))).CreateNodeContainer(_host);
        }

        public string GetTypeName() => _name;

        public Image GetIcon() => null;

        /// <summary>
        /// Compares with case ignored, so "abc" equals "ABC". A null argument is simply unequal.
        /// </summary>
        public bool Equals(string other) => string.Equals(_hardwareDev, other, StringComparison.OrdinalIgnoreCase);
    }
}
