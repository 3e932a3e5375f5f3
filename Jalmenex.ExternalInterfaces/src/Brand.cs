using System;
using System.Configuration;
using System.IO;
using Jalmenex.General;

namespace Jalmenex.ExternalInterfaces
{
    /// <summary>
    /// Name of the program and the places it keeps its data: folders on this computer and the
    /// addresses of the online component base and the update server. The base address of the
    /// server comes from the "OnlineServerAddress" setting of the program's configuration file;
    /// without it the online addresses cannot be made.
    /// </summary>
    public sealed class Brand
    {
        private const string FolderName = "Jalmenex";
        private const string OnlineServerAddressSetting = "OnlineServerAddress";

        private Brand(string appTitle)
        {
            AppTitle = appTitle;
        }

        public static Brand Current { get; } = new Brand("Jalmenex Logic");

        /// <summary>
        /// Title of the program's windows and messages.
        /// </summary>
        public string AppTitle { get; }

        /// <summary>
        /// Folder of the program's data that all users of the computer share.
        /// </summary>
        public string CommonApplicationDataPath =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), FolderName);

        /// <summary>
        /// Folder of the program's data of the current user.
        /// </summary>
        public string UserApplicationDataPath =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), FolderName);

        /// <summary>
        /// Folder of the local component library.
        /// </summary>
        public string LibraryComponentAdress => Path.Combine(UserApplicationDataPath, "Library");

        /// <summary>
        /// Folder of the network device templates of the local library.
        /// </summary>
        public string LocalNetDevicesPath => Path.Combine(LibraryComponentAdress, "NetDevices");

        public string AutosavePath => Path.Combine(UserApplicationDataPath, "Autosave");

        /// <summary>
        /// Folder of the key files that protect projects.
        /// </summary>
        public string ProjectKeysPath => Path.Combine(UserApplicationDataPath, "Keys");

        /// <summary>
        /// Folder of the image packages of the visualization.
        /// </summary>
        public string ImagePackagePath => Path.Combine(CommonApplicationDataPath, "Images");

        /// <summary>
        /// The descriptions of the devices that ship with the program, read from its
        /// Jalmenex.ExternalData library.
        /// </summary>
        public ISourceData GetTargetsSource()
        {
            return ModuleLoader.Resolve<ISourceData>(
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Jalmenex.ExternalData.dll"), "Jalmenex.ExternalData.SourceData");
        }

        public string GetOnlineMacroesAddress() => GetOnlineAddress("Macroes/");

        public string GetOnlineNetDevicesAddress() => GetOnlineAddress("NetDevices/");

        public string GetOnlineStFunctionsAddress() => GetOnlineAddress("StFunctions/");

        public string GetOnlineStFunctionBlocksAddress() => GetOnlineAddress("StFunctionBlocks/");

        /// <summary>
        /// Address of the updates, or of the updates under test.
        /// </summary>
        public string GetAddressOfUpdates(bool isTest) => GetOnlineAddress(isTest ? "Updates/Test/" : "Updates/");

        /// <summary>
        /// Help file beside the program.
        /// </summary>
        public string GetHelpFileName() => "Help.chm";

        /// <summary>
        /// List of the help pages beside the program, by their ids.
        /// </summary>
        public string GetHelpPagesName() => "HelpPages.xml";

        /// <summary>
        /// Name of the resource of the program with the groups of devices to choose from.
        /// </summary>
        public string GetDeviceGroups() => "DeviceGroups.xml";

        private static string GetOnlineAddress(string relativePath)
        {
            var baseAddress = ConfigurationManager.AppSettings[OnlineServerAddressSetting]
                ?? throw new ConfigurationErrorsException($"The setting {OnlineServerAddressSetting} is missing.");
            return new Uri(new Uri(baseAddress), relativePath).ToString();
        }
    }
}
