using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.InfrastructureLayer.Adapters;

namespace ProgramRelayFBD.InfrastructureLayer.Details;

public sealed class GetAvailableFileNameService : IGetAvailableFileNameService
{
    private readonly IndexFileNameIfNeededService _indexFileNameIfNeeded = new IndexFileNameIfNeededService();

    public string Get(string fullFileName)
    {
        return _indexFileNameIfNeeded.Index(fullFileName);
    }
}
