/*
 * Event carrying the variables produced by a build: standard and network variables, remote device
 * names with one VariableData array per device, and sequences of ordered Guids and ordered
 * indexes. The constructor materializes each sequence once, then checks that the names and the
 * remote arrays have equal counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommandProcessor;


namespace ProgramRelayFbd.Messages.Events.ProjectBuilding
{
    public class ProjectVariablesBuildCompletedEvent : Event
    {
        public VariableData[] StandartVariables { get; }
        public VariableData[] NetworkVariables { get; }
        public Guid[] OrderedVariableUIds { get; }
        public int[] OrderedVariableIndexes { get; }
        public string[] RemoteDeviceNames { get; }
        public List<VariableData[]> RemoteNetworkVariables { get; }

        public ProjectVariablesBuildCompletedEvent(
            IEnumerable<VariableData> standartVariables,
            IEnumerable<VariableData> networkVariables,
            IEnumerable<string> remoteDeviceNames,
            IEnumerable<VariableData[]> remoteNetworkVariables,
            IEnumerable<Guid> orderedVariableUIds,
            IEnumerable<int> orderedVariableIndexes)
        {
            // Each ToArray or ToList throws ArgumentNullException on a null sequence, and this
            // happens before the length check below.
            OrderedVariableIndexes = orderedVariableIndexes.ToArray();
            RemoteDeviceNames = remoteDeviceNames.ToArray();
            StandartVariables = standartVariables.ToArray();
            NetworkVariables = networkVariables.ToArray();
            RemoteNetworkVariables = remoteNetworkVariables.ToList();
            OrderedVariableUIds = orderedVariableUIds.ToArray();

            // Keeps RemoteDeviceNames and RemoteNetworkVariables the same length, so an index
            // valid in one is valid in the other; for example, 2 names with 3 arrays throws
            // InvalidOperationException. No other lengths are compared.
            if (RemoteDeviceNames.Length != RemoteNetworkVariables.Count)
                throw new InvalidOperationException();
        }
    }
}
