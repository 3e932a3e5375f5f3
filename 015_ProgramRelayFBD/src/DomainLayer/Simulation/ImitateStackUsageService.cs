/*
 * Mimics stack use on a build-time stack model. ImitateToDepth pushes empty cells and pops the
 * same number, leaving the depth as it was. ImitateInputArgumentsUse only pops, one cell per input
 * argument.
 */
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.Simulation;
public sealed class ImitateStackUsageService
{
    internal ImitateStackUsageService() { }
        
    internal void ImitateToDepth(int stackDepth, StackBuild stack)
    {
        for (int i = 0; i < stackDepth; i++)
        {
            stack.PushCell(StackCell.Empty);
        }

        for (int i = 0; i < stackDepth; i++)
        {
            stack.Pop();
        }
    }

    internal void ImitateInputArgumentsUse(int inputCount, StackBuild stack)
    {
        for (int i = 0; i < inputCount; i++)
        {
            stack.Pop();
        }
    }
}
