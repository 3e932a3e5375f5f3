/*
 * Keeps the parameter values a user changed in one named container, as DescriptionNodeValue items,
 * and merges them with those of other container models. It copies its input on construction and
 * hands out copies, so the stored list changes only by building a new object. It implements
 * IModelInfo only so it can sit among device models: IsModified is a plain flag, and the
 * tree-building members throw NotSupportedException.
 */
namespace ProgramRelayFBD.DomainLayer.ContainersVer2.ValueObjects
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Jalmenex.DeviceContainersVer2;
    using Jalmenex.DeviceContainersVer2.ValueObjects;
    using Jalmenex.ExternalInterfaces;
    using Jalmenex.ExternalInterfaces.Interfaces;

    /// <summary>
    /// Значения параметров контейнера, которые пользователь изменил относительно шаблона
    /// </summary>
    public sealed class ContainerChanges : IContainerModel, IModelInfo
    {
        private readonly List<DescriptionNodeValue> _values;

        /// <summary>
        /// Имя контейнера
        /// </summary>
        public string ContainerName { get; }

        public ContainerChanges(string containerName, IEnumerable<DescriptionNodeValue> values)
        {
            ContainerName = containerName;
            // Enumerates the values once; a null sequence throws from ToList.
            _values = values.ToList();
        }

        public static ContainerChanges FromSnapshot(ContainerChangesSnapshot snapshot) =>
            new ContainerChanges(snapshot.ContainerName, snapshot.NodeValues);

        public ContainerChangesSnapshot CreateSnapshot() => new ContainerChangesSnapshot(ContainerName, _values);

        public IEnumerable<DescriptionNodeValue> GetValues() => _values.ToArray();

        /// <summary>
        /// Изменения этого контейнера вместе с изменениями других моделей; значение одного и того
        /// же свойства параметра берется из этого контейнера
        /// </summary>
        public ContainerChanges ConcatenateFrom(IEnumerable<IContainerModel> containerModels)
        {
            var values = _values.ToList();
            foreach (var value in containerModels.SelectMany(model => model.GetValues()))
            {
                // A value is skipped when one with the same ParameterId and an ordinally equal
                // PropertyName is already collected. Own values come first, so they win, and among
                // the other models the first one met wins. For example, with own (5, VALUE): model
                // A's (5, VALUE) is skipped and its (5, MIN) is added, and model B's (5, MIN) is
                // then skipped.
                if (!values.Any(item => item.ParameterId == value.ParameterId
                                        && string.Equals(item.PropertyName, value.PropertyName, StringComparison.Ordinal)))
                {
                    values.Add(value);
                }
            }

            // Returns a new object under this container's name and leaves this one unchanged.
            return new ContainerChanges(ContainerName, values);
        }

        #region IModelInfo

        /// <summary>
        /// Изменения хранятся в модели устройства, сами они в дереве настроек не показываются
        /// </summary>
        public bool IsModified { get; set; }

        public IModelInfo ParentModelInfo => null;

        public INodeContainer CreateNodeContainer(IModuleHost host) => throw new NotSupportedException();

        public IList<IModelInfo> GetModelChildren() => throw new NotSupportedException();

        public IEnumerable<IParameter> GetDeviceParameters(IDeviceParameterFactory parameterFactory) => throw new NotSupportedException();

        #endregion
    }

    public sealed class ContainerChangesSnapshot
    {
        public string ContainerName { get; }

        public IReadOnlyList<DescriptionNodeValue> NodeValues { get; }

        /// <summary>
        /// Copies the values, so the snapshot does not follow later changes to the source.
        /// </summary>
        public ContainerChangesSnapshot(string containerName, IEnumerable<DescriptionNodeValue> nodeValues)
        {
            ContainerName = containerName;
            NodeValues = nodeValues.ToList();
        }
    }
}
