/*
 * Sends usage analytics through the IAnalytics contract to two back ends: GoogleAnalytics posts
 * Measurement Protocol hits built by a request factory, and YandexAnalytics reports events through
 * the Yandex Metrica library. Both build a client id by XOR-ing stable hashes of the machine name
 * and the user name, so the same machine and account give the same id on every run. While a
 * per-backend flag in Settings is false, Setup also sends OS, CPU, application version, framework
 * version and one event per screen. It then sets that flag and saves, so later Setup calls skip
 * that data.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using GoogleMeasurementProtocol;
using GoogleMeasurementProtocol.Parameters.EventTracking;
using GoogleMeasurementProtocol.Parameters.Exceptions;
using GoogleMeasurementProtocol.Parameters.User;
using ProgramRelayFBD.InfrastructureLayer.Details;
using ProgramRelayFBD.Properties;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.Analytics
{
    public class GoogleAnalytics : IAnalytics
    {
        private readonly GoogleAnalyticsRequestFactory _factory;
        /// <summary>
        /// Assigned only in Setup and null until then, so Setup has to run before SendEvent or
        /// SendExceptionInfo post with it.
        /// </summary>
        private ClientId _clientId;

        public GoogleAnalytics()
        {
            string googleAnalyticsKey = "UA-000000000-0";
            byte[] s = Encoding.UTF8.GetBytes(googleAnalyticsKey);
            _factory = new GoogleAnalyticsRequestFactory(Encoding.UTF8.GetString(s));
        }

        /// <summary>
        /// The Client event is posted on every call, before the flag check inside
        /// SendInitialSystemData, so only the system data is sent once.
        /// </summary>
        public async Task Setup()
        {
            var request = _factory.CreateRequest("event");

            request.Parameters.Add(new EventCategory("Client"));
            request.Parameters.Add(new EventAction("Client"));

            // XOR of the two hashes: if both are equal, for example both names empty and both
            // hashes equal to the seed, the id becomes "0".
            int clientIdHash = GetStableHashCode(Environment.MachineName) ^ GetStableHashCode(Environment.UserName);
            _clientId = new ClientId(clientIdHash.ToString());

            await request.PostAsync(_clientId);

            await SendInitialSystemData();
        }

        /// <summary>
        /// The category fills both label and category, and data becomes the action, e.g.
        /// SendEvent("Project", "Open") posts label Project, category Project, action Open.
        /// </summary>
        public async Task SendEvent(string category, string data)
        {
            var request = _factory.CreateRequest("event");

            request.Parameters.Add(new EventLabel(category));
            request.Parameters.Add(new EventCategory(category));
            request.Parameters.Add(new EventAction(data));

            await request.PostAsync(_clientId);
        }

        public async Task SendExceptionInfo(Exception e)
        {
            var request = _factory.CreateRequest("exception");

            // The description is the exception text plus, when present, the inner exception's
            // text, each followed by a line break.
            StringBuilder s = new StringBuilder();
            s.AppendLine(e.ToString());
            if (e.InnerException != null)
            {
                s.AppendLine(e.InnerException.ToString());
            }

            var description = s.ToString();
            request.Parameters.Add(new ExceptionDescription(description));

            await request.PostAsync(_clientId);
        }

        private async Task SendInitialSystemData()
        {
            // Once the flag is saved as true, this data is never resent for this user's settings.
            if(Settings.Default.GoogleAnalyticsInitialInfoSet)
                return;

            var osVersionEventRequest = _factory.CreateRequest("event");
            osVersionEventRequest.Parameters.Add(new EventLabel("OS"));
            osVersionEventRequest.Parameters.Add(new EventCategory("OS"));
            osVersionEventRequest.Parameters.Add(new EventAction(SystemInfoService.GetOsVersion()));

            var cpuRequest = _factory.CreateRequest("event");
            cpuRequest.Parameters.Add(new EventLabel("CPU"));
            cpuRequest.Parameters.Add(new EventCategory("CPU"));
            cpuRequest.Parameters.Add(new EventAction(SystemInfoService.GetCpuName()));

            var appVersionRequest = _factory.CreateRequest("event");
            appVersionRequest.Parameters.Add(new EventLabel("Version"));
            appVersionRequest.Parameters.Add(new EventCategory("Version"));
            appVersionRequest.Parameters.Add(new EventAction(NativeMethods.ApplicationVersion.ToString()));

            var frameworkVersionRequest = _factory.CreateRequest("event");
            frameworkVersionRequest.Parameters.Add(new EventLabel("dotnet"));
            frameworkVersionRequest.Parameters.Add(new EventCategory("dotnet"));
            frameworkVersionRequest.Parameters.Add(new EventAction(SystemInfoService.GetFrameworkVersion()));

            // Posts run one after another; if any of them throws, the flag below is not set, so
            // the next Setup resends all of them, including the ones that already went out.
            await osVersionEventRequest.PostAsync(_clientId);
            await cpuRequest.PostAsync(_clientId);
            await appVersionRequest.PostAsync(_clientId);
            await frameworkVersionRequest.PostAsync(_clientId);

            await SendScreensResolution();

            Settings.Default.GoogleAnalyticsInitialInfoSet = true;
            Settings.Default.Save();
        }

        /// <summary>
        /// Reads the file version attribute of the assembly that defines object, i.e. the core
        /// runtime library, and falls back to Environment.Version when that attribute is missing.
        /// </summary>
        private static string GetRunningFrameworkVersion()
        {
            var type = typeof(object);
            var assembly = type.Assembly;
            var attributesData = assembly.GetCustomAttributes(typeof(AssemblyFileVersionAttribute), false);

            var attributeData = attributesData.OfType<AssemblyFileVersionAttribute>().FirstOrDefault();

            return attributeData?.Version ?? Environment.Version.ToString();
        }

        private async Task SendScreensResolution()
        {
            var screenResolutionList = SystemInfoService.GetScreensResolution();
            // Each (width, height) pair becomes one event whose action is "WxH", e.g. (1920, 1080)
            // gives "1920x1080".
            foreach (var (width, height) in screenResolutionList)
            {
                var screenResolutionRequest = _factory.CreateRequest("event");
                screenResolutionRequest.Parameters.Add(new EventLabel("screenResolution"));
                screenResolutionRequest.Parameters.Add(new EventCategory("screenResolution"));
                screenResolutionRequest.Parameters.Add(new EventAction($"{width}x{height}"));

                await screenResolutionRequest.PostAsync(_clientId);

            }
        }

        /// <summary>
        /// A repeatable string hash in the FNV-1a style: start from a fixed seed, then for each
        /// character XOR it in and multiply by a fixed prime, wrapping on overflow inside
        /// unchecked. Unlike string.GetHashCode, which .NET may randomize per process, it returns
        /// the same value on every run.
        /// </summary>
        private static int GetStableHashCode(string value)
        {
            unchecked
            {
                // The unsigned seed wraps to the int -2128831035, which is also the result for a
                // null or empty string.
                int hash = (int)2166136261;
                foreach (char c in value ?? string.Empty)
                    hash = (hash ^ c) * 16777619;
                return hash;
            }
        }
    }

    public class YandexAnalytics : IAnalytics
    {
        private readonly string _clientId;
        public YandexAnalytics()
        {
            // Points the library's storage at the per-user application data folder before it is
            // activated.
            Yandex.Metrica.YandexMetricaFolder.SetCurrent(Application.UserAppDataPath);
            Yandex.Metrica.YandexMetrica.Activate("00000000-0000-0000-0000-000000000000");

            int clientIdHash = GetStableHashCode(Environment.MachineName) ^ GetStableHashCode(Environment.UserName);
            _clientId = clientIdHash.ToString();
        }

        /// <summary>
        /// Unlike GoogleAnalytics, the Client event is also behind the flag here. The categories
        /// "DotNet" and "ScreenResolution" differ in case from Google's "dotnet" and
        /// "screenResolution".
        /// </summary>
        public async Task Setup()
        {
            if(Settings.Default.YandexAnalyticsInitialInfoSet)
                return;

            await SendEvent("Client", _clientId);
            await SendEvent("OS", SystemInfoService.GetOsVersion());
            await SendEvent("CPU", SystemInfoService.GetCpuName());
            await SendEvent("Version", NativeMethods.ApplicationVersion.ToString());
            await SendEvent("DotNet", SystemInfoService.GetFrameworkVersion());
            
            var screenResolutionList = SystemInfoService.GetScreensResolution();
            foreach (var (width, height) in screenResolutionList)
            {
                await SendEvent("ScreenResolution", $"{width}x{height}");
            }

            Settings.Default.YandexAnalyticsInitialInfoSet = true;
            Settings.Default.Save();
        }

        /// <summary>
        /// The category is the event name, and the MetricsEvent carries the client id and data.
        /// Task.Run moves the synchronous report off the caller's thread.
        /// </summary>
        public async Task SendEvent(string category, string data)
        {
            var metricsEvent = new MetricsEvent(_clientId, category, data);
            await Task.Run(() =>
            {
                Yandex.Metrica.YandexMetrica.ReportEvent(metricsEvent.Name, metricsEvent);
            });
        }

        public async Task SendExceptionInfo(Exception e)
        {
            await Task.Run(() =>
            {
                // Runs on the thread pool like SendEvent; the exception object is handed over as
                // is.
                Yandex.Metrica.YandexMetrica.ReportUnhandledException(e);

            });
        }

        /// <summary>
        /// Same hash as in GoogleAnalytics; both copies must stay identical, or the two back ends
        /// get different client ids for one user.
        /// </summary>
        private static int GetStableHashCode(string value)
        {
            unchecked
            {
                int hash = (int)2166136261;
                foreach (char c in value ?? string.Empty)
                    hash = (hash ^ c) * 16777619;
                return hash;
            }
        }

        /// <summary>
        /// Under data-contract serialization only ClientId and Value are members; Name has no
        /// DataMember and reaches the library only as the event name passed to ReportEvent.
        /// </summary>
        [DataContract]
        private class MetricsEvent
        {
            public string Name { get; }
            [DataMember]
            public string ClientId{ get; }
            [DataMember]
            public string Value { get; }

            public MetricsEvent(string clientId, string name, string value)
            {
                ClientId = clientId;
                Name = name;
                Value = value;
            }
        }
    }
}
