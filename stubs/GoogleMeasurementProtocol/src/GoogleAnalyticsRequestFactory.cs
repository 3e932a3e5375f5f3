// Stands in for the GoogleMeasurementProtocol client (not served by the NuGet feed here). Analytics
// is an outside service: a request keeps its hit type, tracking id and parameters, and posting it
// sends nothing.
using System.Collections.Generic;
using System.Threading.Tasks;
using GoogleMeasurementProtocol.Parameters;
using GoogleMeasurementProtocol.Parameters.User;

namespace GoogleMeasurementProtocol
{
    public class GoogleAnalyticsRequestFactory
    {
        private readonly string _trackingId;

        public GoogleAnalyticsRequestFactory(string trackingId)
        {
            _trackingId = trackingId;
        }

        public GoogleAnalyticsRequest CreateRequest(string hitType)
        {
            return new GoogleAnalyticsRequest(_trackingId, hitType);
        }
    }

    public class GoogleAnalyticsRequest
    {
        public GoogleAnalyticsRequest(string trackingId, string hitType)
        {
            TrackingId = trackingId;
            HitType = hitType;
        }

        public string TrackingId { get; }

        public string HitType { get; }

        public List<Parameter> Parameters { get; } = new List<Parameter>();

        public Task PostAsync(ClientId clientId)
        {
            return Task.CompletedTask;
        }
    }
}
