using System;
using System.Collections.Generic;
using System.Linq;


namespace ProgramRelayFBD.DomainLayer.ContainersVer2.ValueObjects
{
    /// <summary>
    /// Набор сведений об одном параметре из разных контейнеров для сравнения
    /// </summary>
    public class ParametersFromContainersMatching
    {
        /// <summary>
        /// Хранит значения default и max, id параметра, id контейнера
        /// </summary>
        public List<ParameterIdentifierFromContainer> ParametersFromContainers { get; }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="parameterIdentifiersFromContainer">Информация о параметрах в контейнерах</param>
        public ParametersFromContainersMatching(IEnumerable<ParameterIdentifierFromContainer> parameterIdentifiersFromContainer)
        {        
            // Materialised once so the source sequence is enumerated a single time, and the
            // counted list is the same one that is stored.
            var parameterIdentifiersFromContainerList = parameterIdentifiersFromContainer.ToList();
            var parameterIdentifiersFromContainerCount = parameterIdentifiersFromContainerList.Count;
            // Checked before assignment so an instance with fewer than two entries is never
            // created.
            EnforceValidParameterIdentifiersCountInvariants(parameterIdentifiersFromContainerCount);
            ParametersFromContainers = parameterIdentifiersFromContainerList;
        }

        /// <summary>
        /// Проверяет, чтоб количество сведений о параметрах в контейнерах было не меньше 2, т.к. иначе
        /// не с чем проводить сравнение
        /// </summary>
        /// <param name="parameterIdentifiersFromContainerCount">Количество сведений о параметрах в контейнерах</param>
        private static void EnforceValidParameterIdentifiersCountInvariants(int parameterIdentifiersFromContainerCount)
        {
            // An empty or single-entry set leaves nothing to compare, so construction fails. The
            // exception carries no message.
            if (parameterIdentifiersFromContainerCount < 2)
            {
                throw new InvalidOperationException();
            }
        }
    }
}
