/*
 * Serializes a device description to a JSON string with Newtonsoft.Json.
 */
using Newtonsoft.Json;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Master;

internal sealed class DeviceDescriptionTranslator
{
    internal static string ConvertTo(DeviceDescription deviceDescription)
    {
        // NullValueHandling.Ignore leaves out members whose value is null instead of writing them
        // as null.
        return JsonConvert.SerializeObject(
            deviceDescription,
            new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore
            });
    }
}
