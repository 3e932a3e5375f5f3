using System.Collections.Generic;
using System.Linq;
using Jalmenex.DeviceContainersVer2.ValueObjects;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.ValueObjects
{
    /// <summary>
    /// Неизменяемый снимок "описания данных контейнера в проекте"
    /// </summary>
    public sealed class DescriptionItemSnapshot
    {
        /// <summary>
        /// наименование <see cref="ContainerVer2"/> в проекте
        /// </summary>
        public string ContainerName { get; }

        /// <summary>
        /// снимки значений узлов описания
        /// </summary>
        public DescriptionNodeValueSnapshot[] NodeValues { get; }

        /// <summary>
        /// Конструктор. Создает новый экземпляр <see cref="DescriptionItemSnapshot"/>
        /// </summary>
        /// <param name="containerName">наименование <see cref="ContainerVer2"/> в проекте</param>
        /// <param name="nodeValues">значения узлов описания</param>
        public DescriptionItemSnapshot(string containerName, IEnumerable<DescriptionNodeValue> nodeValues)
        {
            ContainerName = containerName;
            // ToArray converts every node at once, so later changes to the source sequence do not
            // reach this snapshot. An empty sequence gives an empty array. A null sequence makes
            // Select throw ArgumentNullException.
            NodeValues = nodeValues.Select(item => item.CreateSnapshot()).ToArray();
        }
    }
}
