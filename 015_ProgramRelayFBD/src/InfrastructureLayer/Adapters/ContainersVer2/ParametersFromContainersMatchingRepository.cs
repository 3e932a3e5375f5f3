/*
 * Holds store models that match parameters to containers, filled through a data serializer, and
 * exposes them as domain objects. Deserialize replaces the whole list with what the serializer
 * yields. LoadAll turns each store model into a ParametersFromContainersMatching through the
 * nested Translator, which turns each Change entry into a ParameterIdentifierFromContainer.
 */
using System.Collections.Generic;
using System.Linq;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.ValueObjects;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2
{
    public class ParametersFromContainersMatchingRepository: IParametersFromContainersMatchingRepository, IParametersFromContainersMatchingSerializer
    {
        /// <summary>
        /// The list starts empty, so LoadAll before any Deserialize yields nothing.
        /// </summary>
        private List<ParametersFromContainersMatchingStoreModel> _parametersMatching = new List<ParametersFromContainersMatchingStoreModel>();

        private static class Translator
        {
            public static ParametersFromContainersMatching From(ParametersFromContainersMatchingStoreModel parametersFromContainersMatchingStoreModel)
            {
                return new ParametersFromContainersMatching(parametersFromContainersMatchingStoreModel.Change.Select(From));
            }

            private static ParameterIdentifierFromContainer From(ParameterIdentifierFromContainerStoreModel parameterIdentifierFromContainerStoreModel)
            {
                // The parameter id, container id, default value and max value are passed through
                // unchanged.
                return new ParameterIdentifierFromContainer(parameterIdentifierFromContainerStoreModel.ParameterId, parameterIdentifierFromContainerStoreModel.ContainerId
                , parameterIdentifierFromContainerStoreModel.DefaultValue, parameterIdentifierFromContainerStoreModel.MaxValue);
            }
        }

        public IEnumerable<ParametersFromContainersMatching> LoadAll()
        {
            // Select is deferred, so the store models are translated only when the result is
            // enumerated.
            return _parametersMatching.Select(Translator.From);
        }

        public void Clear()
        {
            _parametersMatching.Clear();
        }

        public void Deserialize(IParametersFromContainersMatchingDataSerializer serializer)
        {
            // ToList reads the serializer's sequence once into a new list, which replaces the
            // previous one rather than being added to it.
            _parametersMatching = serializer.Get().ToList();
        }
    }
}
