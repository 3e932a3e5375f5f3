namespace ProgramRelayFBD.DomainLayer
{
    /// <summary>
    /// Settings that a new RS-485 interface takes by default: the ones last saved by an interface
    /// module while the program runs.
    /// </summary>
    internal static class Rs485InterfaceConfig
    {
        private static object _config;

        public static object LoadConfig()
        {
            return _config;
        }

        public static void SaveConfig(object data)
        {
            _config = data;
        }
    }
}
