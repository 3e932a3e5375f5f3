/*
 * Keeps additional variables in memory, grouped by the UId of the variable they are linked to,
 * with at most one Input and one Output per linked variable. Store enforces that limit. The load
 * methods return null when the linked variable is unknown or lacks that storage type, and Clear
 * drops everything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Exceptions;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2
{
    sealed class LogicAdditionalVariableRepository : IAdditionalVariableRepository
    {
        /// <summary>
        /// Each list holds at most one entry per StorageType; Store is the only method that adds
        /// entries and it keeps that rule.
        /// </summary>
        private readonly Dictionary<Guid, List<BaseAdditionalVariable>> _additionalVariables;

        public LogicAdditionalVariableRepository()
        {
            _additionalVariables = new Dictionary<Guid, List<BaseAdditionalVariable>>();
        }

        public BaseAdditionalVariable? LoadInputVariableByVariableInfo(Guid variableInfoUId)
        {
            if (!_additionalVariables.TryGetValue(variableInfoUId, out var input))
            {
                return null;
            }

            // SingleOrDefault never meets two Input entries here, since Store rejects a second
            // one.
            return input.SingleOrDefault(item => item.StorageType == StorageType.Input);
        }

        public BaseAdditionalVariable? LoadOutputVariableByVariableInfo(Guid variableInfoUId)
        {
            if (!_additionalVariables.TryGetValue(variableInfoUId, out var input))
            {
                return null;
            }

            return input.SingleOrDefault(item => item.StorageType == StorageType.Output);
        }

        public bool ContainsAdditionalOutputForVariableInfo(Guid variableInfoUId)
        {
            return LoadOutputVariableByVariableInfo(variableInfoUId) != null;
        }

        /// <summary>
        /// The first variable for a linked UId creates its list, and a later one is added only if
        /// its StorageType is not already present. Storing Input then Output succeeds, while a
        /// second Input throws RemoteVariableLinkWithMoreOneInputOrOutputException and leaves the
        /// list unchanged.
        /// </summary>
        public void Store(BaseAdditionalVariable additionalVariable)
        {
            if (!_additionalVariables.TryGetValue(additionalVariable.LinkedVariableUId, out var existing))
            {
                _additionalVariables.Add(additionalVariable.LinkedVariableUId, new List<BaseAdditionalVariable>()
                {
                    additionalVariable
                });
            }
            else
            {
                if (existing.Any(item => item.StorageType == additionalVariable.StorageType))
                {
                    throw new RemoteVariableLinkWithMoreOneInputOrOutputException();
                }
                else
                {
                    existing.Add(additionalVariable);
                }
            }
        }

        public void Clear()
        {
            _additionalVariables.Clear();
        }
    }
}
