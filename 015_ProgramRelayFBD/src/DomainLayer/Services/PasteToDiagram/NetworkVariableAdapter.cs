using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.DomainLayer.Interfaces;

namespace ProgramRelayFBD.DomainLayer.Services.PasteToDiagram
{
    /// <summary>
    /// Адаптер, обрабатывающий конфликт с сетевыми переменными при вставке на схему.
    /// </summary>
    /// <remarks>
    /// Адаптер (<see cref="NetworkVariableAdapter"/>) будет работать следующим образом:
    /// <list type="number">
    /// <item>
    /// <para>
    /// Если переменная является <see cref="NetworkVariableInfo"/> и уже существует в текущем документе
    /// с таким же ID, вставляемая переменная получает новый ID.
    /// </para>
    /// </item>
    /// <item>
    /// <para>
    /// Также подбирается первое сетевое устройство с тем же номером слота, что и у устройства переменной;
    /// переменная привязывается к этому устройству.
    /// </para>
    /// </item>
    /// <item>
    /// <para>
    /// Если переменная не является сетевой, она остаётся без изменений.
    /// </para>
    /// </item>
    /// </list>
    /// </remarks>
    internal sealed class NetworkVariableAdapter : VariableToProjectAdapter
    {
        private readonly INetworkDevicesInfo _networkDevices;

        /// <summary>
        /// Экземпляр класса <see cref="NetworkVariableAdapter"/>.
        /// </summary>
        public NetworkVariableAdapter(INetworkDevicesInfo networkDevices)
        {
            _networkDevices = networkDevices ?? throw new ArgumentNullException(nameof(networkDevices));
        }

        /// <inheritdoc/>
        public override BaseVariableInfo AdaptVariable(BaseVariableInfo variable, IEnumerable<BaseVariableInfo> currentVariables)
        {
            if (variable is not NetworkVariableInfo net)
            {
                return variable;
            }

            // Any variable in the document with the same id forces a new id, whatever its type.
            if (currentVariables.Any(v => v.UniqueId == net.UniqueId))
            {
                net = (NetworkVariableInfo)net.CloneWithNewId();
            }

            // The device is matched by slot number; the first RS-485 device in that slot is taken.
            int moduleId = net.VariableModel.DeviceModelInfo.GetSlotNumber();

            // First throws InvalidOperationException when the project has no RS-485 device in that
            // slot, which aborts the paste.
            var device = _networkDevices
                .GetDeviceOptions<IRs485DeviceInfo>()
                .First(d => d.GetSlotNumber() == moduleId);

            // The variable model is moved to the device of this project and registered with it, so
            // the device lists the pasted variable.
            net.VariableModel.DeviceModelInfo = device;
            device.AddVariableModel(net.VariableModel);

            return net;
        }
    }
}
