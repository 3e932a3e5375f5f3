/*
 * Sums the master requests that a set of remote variable models needs and raises
 * AllowedRequestCountWasExceededEvent when the running total passes the MaxRequestCount limit of
 * the device description's master Modbus settings. Each model counts one request for an enabled
 * period, one for a non-default VariableAsCommand and one for ByChanging, so it adds zero to
 * three.
 */
using System.Collections.Generic;
using DomainTemplates;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Master
{
    public sealed class CalculateRequestCountService
    {
        private readonly DeviceDescription _deviceDescription;

        public CalculateRequestCountService(DeviceDescription deviceDescription)
        {
            _deviceDescription = deviceDescription;
        }

        public void Calculate(IEnumerable<RemoteVariableModel> remoteVariableModels)
        {
            var maxRequestCount = _deviceDescription.MasterModbus.MaxRequestCount;

            // A negative limit turns the check off, while zero is a real limit.
            bool IsMaxRequestCountDefined()
            {
                return maxRequestCount >= 0;
            }

            var totalRequestCount = 0;
            foreach (var model in remoteVariableModels)
            {
                totalRequestCount += GetRequestCount(model);
                // The check runs after each model, so once the total is past the limit every later
                // model raises the event again: limit 4 with models adding 2, 2, 1, 1 fires it
                // twice.
                if (IsMaxRequestCountDefined() && totalRequestCount > maxRequestCount)
                {
                    DomainEvents.RaiseWithDeferredCreation(() => new AllowedRequestCountWasExceededEvent());
                }
            }
        }

        private static int GetRequestCount(RemoteVariableModel model)
        {
            var count = 0;
            if (model.IsPeriodEnabled())
            {
                count++;
            }

            if (model.VariableAsCommand != default)
            {
                count++;
            }

            if (model.ByChanging)
            {
                count++;
            }

            return count;
        }
    }
}
