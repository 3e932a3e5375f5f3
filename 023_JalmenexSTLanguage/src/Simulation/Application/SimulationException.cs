/*
 * Signals a failure during simulation and records the number of the network executing when it
 * happened, so callers can tie the error to that network.
 */
using System;
using System.Runtime.Serialization;

namespace Jalmenex.STLanguage.Simulation.Application
{
    public class SimulationException: Exception
    {
        public int ExecutingNetworkNumber { get; }
        
        public SimulationException(string message, int executingNetworkNumber) 
            : base(message)
        {
            ExecutingNetworkNumber = executingNetworkNumber;
        }

        /// <summary>
        /// Wraps an underlying exception as InnerException while still recording the network
        /// number.
        /// </summary>
        public SimulationException(string message, Exception innerException, int executingNetworkNumber)
            : base(message, innerException)
        {
            ExecutingNetworkNumber = executingNetworkNumber;
        }

        protected SimulationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
