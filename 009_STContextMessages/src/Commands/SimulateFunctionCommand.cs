/*
 * Requests simulation of one function, identified by Guid, with its stack bytes, a uint time and a
 * DateTime.
 */
using CommandProcessor;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace STContext.Messages.Commands
{
    public class SimulateFunctionCommand : Command
    {
        public Guid FunctionId { get; }
        public byte[] Stack { get; }
        public uint CurrentTime { get; }
        public DateTime CurrentDateTime { get; }
        public SimulateFunctionCommand(Guid functionId, IEnumerable<byte> stack, uint currentTime, DateTime currentDateTime)
        {
            this.FunctionId = functionId;
            this.CurrentTime = currentTime;
            this.CurrentDateTime = currentDateTime;
            // The stack is copied last into a new byte array, so any IEnumerable<byte> is
            // accepted; a null sequence throws ArgumentNullException.
            this.Stack = stack.ToArray();
        }
    }
}
