/*
 * Password memory per serial number: store and load a password, and separately mark or query that
 * a device is password protected.
 */
namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    public interface IDevicesPasswordRepository
    {
        void StorePassword(string deviceSerialNumber, string password);
        string LoadPasswordBySerialNumber(string deviceSerialNumber);
        bool IsKnownToHavePassword(string deviceSerialNumber);
        void RememberAsPasswordProtected(string deviceSerialNumber);
    }
}
