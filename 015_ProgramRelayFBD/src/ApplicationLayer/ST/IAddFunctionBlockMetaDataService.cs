/*
 * Declares a single void Add that accepts one FunctionBlockMetaData.
 */
using ProgramRelayFBD.ApplicationLayer.ST.BoundaryObjects;

namespace ProgramRelayFBD.ApplicationLayer.ST
{
    public interface IAddFunctionBlockMetaDataService
    {
        void Add(FunctionBlockMetaData metaData);
    }
}
