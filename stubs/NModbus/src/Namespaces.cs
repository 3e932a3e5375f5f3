// Stands in for the newer NModbus (not served by the registry). The program's files import
// NModbus and NModbus.Device but name no type of them, so each namespace holds only a marker.
namespace NModbus
{
    internal static class NamespaceMarker
    {
    }
}

namespace NModbus.Device
{
    internal static class NamespaceMarker
    {
    }
}
