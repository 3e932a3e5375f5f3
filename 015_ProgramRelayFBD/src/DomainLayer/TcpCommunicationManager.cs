/*
 * Owns one TCP client and a Modbus IP master built on it for a target address and port, 502 unless
 * changed. Setting the address or port to a different value calls Disconnect, which disposes both
 * objects and creates a fresh, unconnected pair, so the caller must connect again. Both connect
 * methods wait at most one second. Once connected, they apply any non-negative ReadTimeout or
 * WriteTimeout to the master's transport, and the default of -1 leaves the transport's own
 * setting.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Modbus.Device;
using ProgramRelayFBD.DomainLayer.Interfaces;

namespace ProgramRelayFBD.DomainLayer
{
	public sealed class TcpCommunicationManager : ICommunicationManager, IDisposable
	{
		public const ushort DefaultPort = 502;

		private TcpClient _client;

		private ModbusIpMaster _master;

		private ushort _currentPort;

		private IPAddress _currentIp;

		public int ReadTimeout { get; set; } = -1;

		public int WriteTimeout { get; set; } = -1;

		public TcpCommunicationManager(IPAddress currentIp)
		{
			_currentIp = currentIp;
			_currentPort = DefaultPort;

			_client = new TcpClient();
			_master = ModbusIpMaster.CreateIp(_client);
		}

		public IPAddress CurrentIp
		{
			get
			{
				return _currentIp;
			}
			set
			{
				if (Equals(_currentIp, value))
					return;

				_currentIp = value;
				Disconnect();
			}
		}

		public ushort Port
		{
			get
			{
				return _currentPort;
			}
			set
			{
				if (Equals(_currentPort, value))
					return;

				_currentPort = value;
				Disconnect();
			}
		}

		public bool TryConnect()
		{
			// Gives up after one second; a failed or timed-out connect resets to a fresh client.
			bool connected;
			try
			{
				// Wait(1000) returns false on timeout, and a refused or failed connect surfaces
				// from Wait as an AggregateException.
				connected = _client.ConnectAsync(CurrentIp, _currentPort).Wait(1000);
			}
			catch (AggregateException)
			{
				connected = false;
			}

			if (!connected)
			{
				Disconnect();
				return false;
			}

			if (ReadTimeout >= 0)
				_master.Transport.ReadTimeout = ReadTimeout;
			if (WriteTimeout >= 0)
				_master.Transport.WriteTimeout = WriteTimeout;

			return true;
		}

		public async Task<bool> TryConnect(CancellationToken token)
		{
			// An already connected client skips the connect and only reapplies the timeouts.
			if (!_client.Connected)
			{
				CancellationTokenSource cancellation = CancellationTokenSource.CreateLinkedTokenSource(token);
				try
				{
					// The linked source cancels when the caller's token does or after one second;
					// closing the client then makes the pending ConnectAsync fail, and the catch
					// turns that into false.
					cancellation.CancelAfter(1000);
					using (cancellation.Token.Register(() => _client.Close()))
						await _client.ConnectAsync(CurrentIp, _currentPort);
				}
				catch (Exception)
				{
					Disconnect();
					return false;
				}
				finally
				{
					cancellation.Dispose();
				}
			}

			if (ReadTimeout >= 0)
				_master.Transport.ReadTimeout = ReadTimeout;
			if (WriteTimeout >= 0)
				_master.Transport.WriteTimeout = WriteTimeout;

			return true;
		}

		public bool IsConnected
		{
			get
			{
				return _client.Connected; // Microsoft says, that this property allows to check only the existence of established connection
			}
		}

		public ModbusMaster CurrentCommunication
		{
			get
			{
				return _master;
			}
		}

		public void Dispose()
		{
			_master.Dispose();
			// Unlike Disconnect, this creates no replacement client, so no usable connection is
			// left afterwards.
			_client.Close();
		}

		public void Disconnect()
		{
			// The master is disposed before its client is closed, and both fields are then
			// replaced, so CurrentCommunication returns a new master instead of the disposed one.
			_master.Dispose();
			_client.Close();
			_client = new TcpClient();
			_master = ModbusIpMaster.CreateIp(_client);
		}
	}
}
