/*
 * Holds one process-wide IAnalytics instance and forwards events to it. Initialize must run once
 * before any SendEvent or Instance read, or Instance throws InvalidOperationException.
 */
using ProgramRelayFBD.ApplicationLayer.Analytics;
using System;
using System.Threading.Tasks;

namespace ProgramRelayFBD.Analytics
{
    public class AnalyticsFacade : IAnalyticsFacade
    {
        private static IAnalytics _instance;

        public static IAnalytics Instance => _instance ?? throw new InvalidOperationException("AnalyticsInstance == null");

        /// <summary>
        /// A second call throws even with the same object, because the existing-instance check runs
        /// before the null check.
        /// </summary>
        internal static void Initialize(IAnalytics analytics)
        {
            if (_instance != null)
            {
                throw new InvalidOperationException(nameof(_instance) + " != null");
            }

            _instance = analytics ?? throw new ArgumentNullException(nameof(analytics));
            _instance.Setup();
        }

        public Task SendEvent(string category, string data)
        {
            return Instance.SendEvent(category, data);
        }
    }
}
