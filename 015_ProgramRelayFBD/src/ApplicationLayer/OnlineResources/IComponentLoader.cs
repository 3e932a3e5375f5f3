/*
 * Two asynchronous loads producing a LoadedResult: one takes no arguments, the other a list of
 * file names.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ProgramRelayFBD.ApplicationLayer.OnlineResources.BoundaryObjects;

namespace ProgramRelayFBD.ApplicationLayer.OnlineResources;

public interface IComponentLoader
{
    Task<LoadedResult> Load();
    Task<LoadedResult> LoadByFileNames(IList<string> fileNames);
}
