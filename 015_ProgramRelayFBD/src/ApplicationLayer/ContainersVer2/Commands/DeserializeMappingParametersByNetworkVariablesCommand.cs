/*
 * Makes sure that each network variable known to the variable manager has a mapping parameter
 * entry keyed by the variable's unique id.
 */
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using System;
using System.Linq;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Commands;

public sealed class DeserializeMappingParametersByNetworkVariablesCommand : ICommand
{
    private readonly IMappingParameterRepository _mappingParameterRepository;
    private readonly IVariableManager _variableManager;

    public DeserializeMappingParametersByNetworkVariablesCommand(IMappingParameterRepository mappingParameterRepository,
        IVariableManager variableManager)
    {
        _mappingParameterRepository = mappingParameterRepository ?? throw new ArgumentNullException(nameof(mappingParameterRepository));
        _variableManager = variableManager ?? throw new ArgumentNullException(nameof(variableManager));
    }

    public void Execute()
    {
        // Variables that are not network variables are skipped, and ids that already have a
        // mapping are left untouched, so running Execute again adds entries only for new network
        // variables.
        foreach (var networkVariable in _variableManager.GetVariables().OfType<NetworkVariableInfo>())
        {
            if (!_mappingParameterRepository.ContainsByVariableUniqueId(networkVariable.UniqueId))
            {
                // A new entry takes the variable's name and type, and the remaining two arguments
                // get the default values of their types.
                _mappingParameterRepository.Store(networkVariable.UniqueId,
                    new MappingParameter(networkVariable.NameVariable,
                        networkVariable.TypeVariable,
                        default,
                        default));
            }
        }
    }
}
