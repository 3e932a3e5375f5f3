/*
 * Discovers a device over Modbus TCP through a shared communication manager. Both the blocking and
 * async paths connect on demand, set short transport timeouts, then delegate to the base discovery
 * with the current connection.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Modbus.Device;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.DomainLayer.Services
{
  internal sealed class DiscoverModbusTcpDeviceService : DiscoverModbusDeviceService
  {
    private readonly ICommunicationManager _comManager;

    public DiscoverModbusTcpDeviceService(ICommunicationManager comManager)
    {
      _comManager = comManager ?? throw new ArgumentNullException(nameof(comManager));
    }

    public override bool DiscoverDevice(Device device)
    {
      // Reuses an open connection; a failed connect throws IOException instead of returning false.
      if (!_comManager.IsConnected)
      {
        if (!_comManager.TryConnect())
        {
          throw new IOException(Resources.String39);
        }
      }
      try
      {
        SetTimeout();
        return DiscoverDevice(device, 1, _comManager.CurrentCommunication);
      }
      catch (Exception)
      {
        // Any failure during discovery drops the connection and reports false, so the next call
        // reconnects.
        _comManager.Disconnect();
        return false;
      }
    }

    public override async Task<bool> DiscoverDeviceAsync(Device device, CancellationToken cancellationToken)
    {
      if (!_comManager.IsConnected)
      {
        if (!await _comManager.TryConnectAsync(cancellationToken))
        {
          throw new IOException(Resources.String39);
        }
      }
      try
      {
        SetTimeout();
        return await DiscoverDeviceAsync(device, 1, _comManager.CurrentCommunication, cancellationToken);
      }
      catch (Exception)
      {
        // Cancellation arrives here too, so a cancelled search returns false rather than throwing.
        _comManager.Disconnect();
        return false;
      }
    }

    private void SetTimeout()
    {
      _comManager.CurrentCommunication.Transport.ReadTimeout = 100;
      _comManager.CurrentCommunication.Transport.WriteTimeout = 100;
    }
  }
}
