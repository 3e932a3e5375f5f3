// Stands in for the Yandex AppMetrica client (not served by the NuGet feed here). Analytics is an
// outside service: activation keeps its key and the folder of its local state, and reports send
// nothing.
using System;

namespace Yandex.Metrica
{
    public static class YandexMetricaFolder
    {
        public static string Current { get; private set; }

        public static void SetCurrent(string path)
        {
            Current = path;
        }
    }

    public static class YandexMetrica
    {
        public static string ApiKey { get; private set; }

        public static void Activate(string apiKey)
        {
            ApiKey = apiKey;
        }

        public static void ReportEvent(string name, object json)
        {
        }

        public static void ReportUnhandledException(Exception exception)
        {
        }
    }
}
