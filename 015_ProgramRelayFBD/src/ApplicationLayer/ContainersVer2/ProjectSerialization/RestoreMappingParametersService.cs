/*
 * Adds a mapping-parameter entry for each network variable whose model is SlaveModeVariableModel
 * and whose unique id the repository does not yet hold. The entry is keyed by that id and built
 * from the variable's name and type, while entries already stored are left as they are.
 */
using ProgramRelayFBD.ApplicationLayer.ProjectSerialization;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.ProjectSerialization
{
    public sealed class RestoreMappingParametersService : IRestoreMappingParametersService
    {
        private readonly IMappingParameterRepository _mappingParameterRepository;

        public RestoreMappingParametersService(IMappingParameterRepository mappingParameterRepository)
        {
            _mappingParameterRepository = mappingParameterRepository ?? throw new ArgumentNullException(nameof(mappingParameterRepository));
        }

        /// <summary>
        ///     Восстановление отображаемых параметров.
        /// </summary>
        public void Restore(IVariableManager variableManager)
        {
            // Only NetworkVariableInfo instances in slave mode are kept, and every other kind of
            // variable is ignored.
            IEnumerable<NetworkVariableInfo> restoringVariables = variableManager.GetVariables(null).OfType<NetworkVariableInfo>()
                .Where(v => v.VariableModel is SlaveModeVariableModel);

            foreach (NetworkVariableInfo variable in restoringVariables)
            {
                // A stored id is never overwritten, so a second call to Restore adds nothing.
                if (!_mappingParameterRepository.ContainsByVariableUniqueId(variable.UniqueId))
                {
                    _mappingParameterRepository.Store(variable.UniqueId, new MappingParameter(variable.NameVariable,
                        variable.TypeVariable));
                }
            }
        }
    }
}
