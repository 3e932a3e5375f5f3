/*
 * Deserializes a named file into a List of T, with T chosen by the caller.
 */
using System.Collections.Generic;

namespace ProgramRelayFBD.ApplicationLayer.OnlineResources;

public interface IOnlineComponentDeserializer
{
    List<T> Deserialize<T>(string fileName);
}
