/*
 * Keeps device passwords in memory, keyed by serial number, and separately tracks which devices
 * are known to be password protected. A stored non-empty password marks the device as protected; a
 * stored empty password clears that mark.
 */
using System;
using System.Collections.Generic;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;

namespace ProgramRelayFBD.InfrastructureLayer.ContainersVer2
{
    public sealed class DevicesPasswordRepository : IDevicesPasswordRepository
    {
        public void StorePassword(string deviceSerialNumber, string password)
        {
            // A null password throws before anything changes, while an empty string is stored like
            // any other value.
            _devicesToPasswords[deviceSerialNumber] = password ?? throw new ArgumentNullException(nameof(password));
            if (!string.IsNullOrEmpty(password))
                _devicesWithPasswords.Add(deviceSerialNumber);
            else
                _devicesWithPasswords.Remove(deviceSerialNumber);
        }

        public string LoadPasswordBySerialNumber(string deviceSerialNumber) =>
            _devicesToPasswords.TryGetValue(deviceSerialNumber, out var value) ? value : null;

        public bool IsKnownToHavePassword(string deviceSerialNumber) =>
            _devicesWithPasswords.Contains(deviceSerialNumber);

        /// <summary>
        /// The device is marked without storing a password, so IsKnownToHavePassword can return
        /// true while LoadPasswordBySerialNumber returns null.
        /// </summary>
        public void RememberAsPasswordProtected(string deviceSerialNumber)
        {
            _devicesWithPasswords.Add(deviceSerialNumber);
        }


        private readonly Dictionary<string, string> _devicesToPasswords = new Dictionary<string, string>();
        private readonly HashSet<string> _devicesWithPasswords = new HashSet<string>();
    }
}
