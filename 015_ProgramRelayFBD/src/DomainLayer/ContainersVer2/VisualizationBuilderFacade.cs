using System;
using System.IO;
using System.Threading.Tasks;
using Jalmenex.Compiling;
using Jalmenex.DeviceContainersVer2.ValueObjects;
using Jalmenex.General.Interfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2
{
    /// <summary>
    /// Фасад построения визуализации реле с контейнерами второй версии. Модуль визуализации при
    /// компиляции отдает корень своих объектов и связывает переменные с узлами своих контейнеров;
    /// связь идет от узла добавленной переменной логического контейнера, поэтому она запоминается
    /// здесь и пишется построителем программы, когда логический контейнер собран.
    /// </summary>
    internal sealed class VisualizationBuilderFacade : IContainersVer2BuilderFacade
    {
        private readonly ProgramCode _program;
        private readonly LogicContainerLinksRepository _linksRepository;
        private readonly IAdditionalVariableRepository _additionalVariableRepository;
        private IVisualObject _visualRoot;

        public VisualizationBuilderFacade(ProgramCode program, LogicContainerLinksRepository linksRepository,
            IAdditionalVariableRepository additionalVariableRepository)
        {
            _program = program ?? throw new ArgumentNullException(nameof(program));
            _linksRepository = linksRepository ?? throw new ArgumentNullException(nameof(linksRepository));
            _additionalVariableRepository = additionalVariableRepository ?? throw new ArgumentNullException(nameof(additionalVariableRepository));
        }

        /// <summary>
        /// Корень задается один раз.
        /// </summary>
        public void SetVisualRoot(IVisualObject visualObject)
        {
            if (_visualRoot != null)
                throw new InvalidOperationException();
            _visualRoot = visualObject ?? throw new ArgumentNullException(nameof(visualObject));
        }

        /// <summary>
        /// Переменная, которую логика пишет, связывается через свою добавленную выходную переменную,
        /// остальные через добавленную входную.
        /// </summary>
        public void BuildLinkFromVariable(IVariableDescriptor variableDescriptor, string containerName, int nodeIndex)
        {
            if (variableDescriptor == null)
                throw new ArgumentNullException(nameof(variableDescriptor));
            if (nodeIndex < 0)
                throw new ArgumentOutOfRangeException(nameof(nodeIndex));

            var variableUId = variableDescriptor.UniqueId;
            var additionalVariable = _additionalVariableRepository.ContainsAdditionalOutputForVariableInfo(variableUId)
                ? _additionalVariableRepository.LoadOutputVariableByVariableInfo(variableUId)
                : _additionalVariableRepository.LoadInputVariableByVariableInfo(variableUId);
            var variable = additionalVariable?.GetRealVariable(_program)
                ?? throw new CompilerException(Resources.VariableNotFound, ClassError.Error);

            _linksRepository.AddLinkFromVariable(variableUId, variable, LinkPoint.AsContainerNodeWithIndex(containerName, nodeIndex));
        }

        /// <summary>
        /// Связи пишутся в узел LINKS построителя, затем объекты визуализации собираются; свои
        /// ресурсы модуль сохраняет сам, поток результата не нужен.
        /// </summary>
        public Task BuildVisualizationAsync(IProgramBuilder programBuilder, ContainerDescriptor logicContainerDescriptor)
        {
            if (programBuilder == null)
                throw new ArgumentNullException(nameof(programBuilder));

            programBuilder.BuildAllLogicContainerLinks(_linksRepository, logicContainerDescriptor);
            return Task.Factory.StartNew(() => _visualRoot?.BuildToMemory(Stream.Null));
        }
    }
}
