/*
 * Lists the simulator's states; with no explicit values, members are numbered from 0 in declared
 * order.
 */
namespace ProgramRelayFbd.Messages.Events.Simulator
{
    public enum SimulationMode
    {
        Stopped,
        Runtime,
        StepByStep,
        Reset,
    }
}
