/*
 * Declares a single void Add that accepts one FunctionMetaData.
 */
using ProgramRelayFBD.ApplicationLayer.ST.BoundaryObjects;

namespace ProgramRelayFBD.ApplicationLayer.ST
{
    public interface IAddFunctionMetaDataService
    {
        void Add(FunctionMetaData data);
    }
}
