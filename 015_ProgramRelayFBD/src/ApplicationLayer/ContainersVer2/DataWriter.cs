/*
 * Queues Modbus file writes to a device and sends them later, in the order they were queued.
 * SeekPositionFromBegin sets the address that the next Write captures. Write wraps the data in a
 * deferred command instead of sending it. FlushAsync runs the queued commands one at a time. Each
 * command checks the device password first; when it does not match, the user is asked for a new
 * one, which is saved before writing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Jalmenex.ExternalInterfaces;
using Jalmenex.General.Interfaces;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
	internal sealed class DataWriter : IDataWriter
    {
        private readonly Device _device;
        private readonly CheckDevicePasswordService _checkDevicePasswordService;
        private readonly List<AsyncActionCommand> _commands;
        private readonly IWin32Window _window;
        /// <summary>
        /// Address used by the next Write; Write does not advance it, so two Writes without a seek
        /// in between target the same address.
        /// </summary>
        private int _currentAddress;

        public DataWriter(Device device, CheckDevicePasswordService checkDevicePasswordService, IWin32Window window)
        {
            _device = device;
            _checkDevicePasswordService = checkDevicePasswordService;
            _window = window;
            _commands = new List<AsyncActionCommand>();
        }

        public void  SeekPositionFromBegin(int position)
        {
            _currentAddress = position;
        }


        public void Write(byte[] data)
        {
            // Copied now so that a later seek does not change where this queued write goes.
            var address = _currentAddress;
            _commands.Add(new AsyncActionCommand(async token =>
            {
                using (var outputStream = new MemoryStream(data))
                {
                    var password = _checkDevicePasswordService.GetDevicePassword(_device);
                    var areEqual = await _checkDevicePasswordService.CheckDevicePassword(_device, password, token);
                    if (!areEqual)
                    {
                        var message = Resources.WrongPasswordBold + Environment.NewLine + Environment.NewLine +
                                      Resources.ProgramWriteFailPasswordDoNotMatch;
                        password = _checkDevicePasswordService.CreateNewPassword(_window, message);
                        _checkDevicePasswordService.SetDevicePassword(_device, password);
                    }

                    // The cast keeps only the low 16 bits, so an address of 70000 is sent as 4464.
                    await
                        _device.WriteFileByModbus(outputStream, (ushort) address, null, password, token)
                            .WithAggregatedExceptions();
                }
            }));
        }

        public async Task FlushAsync()
        {
            foreach (var command in _commands)
            {
                await command.ExecuteAsync(CancellationToken.None)
                             .WithAggregatedExceptions();
            }
        }
    }
}
