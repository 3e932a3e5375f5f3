/*
 * Creates a temporary local copy of a file, then passes a string either to a callback or to a
 * function whose result is returned.
 */
using System;
using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer.OnlineResources;

public interface IComponentManagerOnlineProxy
{
    Task CreateTempLocalFileCopy(string path, string fileName, Action<string> callback);
    Task<T> CreateTempLocalFileCopy<T>(string path, string fileName, Func<string, T> func);
}
