/*
 * Requests simulation of one function block instance. It carries the template's Guid, an integer
 * instance id, the variable values to use, a uint time and a DateTime.
 */
using CommandProcessor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace STContext.Messages.Commands
{
    public class SimulateFunctionBlockCommand : Command
    {
        public SimulationVariable[] Variables { get; }
        public Guid TemplateFunctionBlockId { get; }
        public int InstanceId { get; }

        public uint CurrentTime { get; }

        public DateTime CurrentDateTime { get; }
        public SimulateFunctionBlockCommand(IEnumerable<SimulationVariable> functionBlockVariables, 
            Guid templateFunctionBlockId, int instanceId, uint currentTime, DateTime currentDateTime)
        {
            // Variables are copied into a new array, so later changes to the caller's sequence do
            // not reach the command; a null sequence throws ArgumentNullException.
            Variables = functionBlockVariables.ToArray();
            this.TemplateFunctionBlockId = templateFunctionBlockId;
            this.InstanceId = instanceId;
            this.CurrentTime = currentTime;
            this.CurrentDateTime = currentDateTime;
        }
    }
}
