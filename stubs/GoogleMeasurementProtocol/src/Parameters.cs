// Stands in for the parameters of the GoogleMeasurementProtocol client (not served by the NuGet
// feed here): each keeps the value the program gives it.
namespace GoogleMeasurementProtocol.Parameters
{
    public abstract class Parameter
    {
        protected Parameter(string value)
        {
            Value = value;
        }

        public string Value { get; }
    }
}

namespace GoogleMeasurementProtocol.Parameters.User
{
    public class ClientId : Parameter
    {
        public ClientId(string value) : base(value)
        {
        }
    }
}

namespace GoogleMeasurementProtocol.Parameters.EventTracking
{
    public class EventCategory : Parameter
    {
        public EventCategory(string value) : base(value)
        {
        }
    }

    public class EventAction : Parameter
    {
        public EventAction(string value) : base(value)
        {
        }
    }

    public class EventLabel : Parameter
    {
        public EventLabel(string value) : base(value)
        {
        }
    }
}

namespace GoogleMeasurementProtocol.Parameters.Exceptions
{
    public class ExceptionDescription : Parameter
    {
        public ExceptionDescription(string value) : base(value)
        {
        }
    }
}
