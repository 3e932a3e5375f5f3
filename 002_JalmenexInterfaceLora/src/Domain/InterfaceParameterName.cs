/*
 * String constants for interface-level parameter names, grouped as activation and keys, device
 * identifier, radio settings, transfer options, and serial link and protocol settings. The
 * literals mix dots and letter case, so any code comparing names must use them exactly as written.
 */
namespace Jalmenex.InterfaceLora.Domain
{
    internal static class InterfaceParameterName
    {
        public const string ActivationType = "con.t";
        public const string DevAddress = "adr.d";
        public const string AppSessionKey = "key.s";
        public const string NetworkSessionKey = "key.w";
        public const string ApplicationIdentifier = "uid.a";
        public const string AppKey = "key.a";

        public const string DeviceIdentifier = "eui.d";

        public const string AdaptiveDataRate = "reg.a";
        public const string Region = "Rgn";
        public const string DataRate = "drt";
        public const string TimeOut = "t.wr";
        public const string BufferSize = "cnt.W";

        public const string ConfirmDataTransfer = "Cnf";
        public const string PowerFail = "Pwr";

        public const string InterfaceMode = "Prot";
        public const string Speed = "bPS";
        public const string StopBit = "Sbit";
        public const string Parity = "PrtY";
        public const string DataBits = "LEn";
        public const string RequestInterval = "rSdL";
        public const string Protocol = "P.tYP";
        public const string SlotNumber = "slt";
    }
}
