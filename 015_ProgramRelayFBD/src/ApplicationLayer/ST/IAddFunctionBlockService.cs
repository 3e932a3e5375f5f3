/*
 * Declares two void calls that take FunctionBlockData: a general Add and AddStandardFunctionBlock.
 */
using ProgramRelayFBD.ApplicationLayer.ST.BoundaryObjects;

namespace ProgramRelayFBD.ApplicationLayer.ST
{
    public interface IAddFunctionBlockService
    {
        void Add(FunctionBlockData data);

        void AddStandardFunctionBlock(FunctionBlockData data);
    }
}
