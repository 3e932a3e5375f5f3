/*
 * Declares two void calls that take FunctionData: a general Add and AddStandardFunction.
 */
using ProgramRelayFBD.ApplicationLayer.ST.BoundaryObjects;

namespace ProgramRelayFBD.ApplicationLayer.ST
{

    public interface IAddFunctionService
    {
        void Add(FunctionData functionData);

        void AddStandardFunction(FunctionData functionData);
    }
}
