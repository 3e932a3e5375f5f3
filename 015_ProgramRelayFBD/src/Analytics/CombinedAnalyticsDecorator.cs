/*
 * Sends Setup, SendEvent and SendExceptionInfo to a list of analytics sinks one after another,
 * awaiting each in list order. Any exception ends that pass and is swallowed, so sinks after the
 * failing one get nothing for that call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ProgramRelayFBD.Analytics
{
    public class CombinedAnalyticsDecorator : IAnalytics
    {
        private readonly List<IAnalytics> _analyticses;
        private bool _isInitialized;

        public CombinedAnalyticsDecorator(IEnumerable<IAnalytics> analyticses)
        {
            // The sequence is copied once, so later changes to the caller's collection are not
            // seen. A null argument raises NullReferenceException.
            _analyticses = analyticses?.ToList() ?? throw new NullReferenceException(nameof(analyticses));
        }

        public async Task Setup()
        {
            if (_isInitialized)
            {
                throw new InvalidOperationException("initialized");
            }

            try
            {
                foreach (var a in _analyticses)
                {
                    await a.Setup();
                }
            }
            catch (Exception)
            {
                // ignored
            }

            // Set even when a sink's Setup threw, so a second Setup call always throws, whether or
            // not the first one fully succeeded.
            _isInitialized = true;
        }

        public async Task SendEvent(string category, string data)
        {
            try
            {
                foreach (var a in _analyticses)
                {
                    await a.SendEvent(category, data);
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        public async Task SendExceptionInfo(Exception e)
        {
            try
            {
                foreach (var a in _analyticses)
                {
                    await a.SendExceptionInfo(e);
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }
    }
}
