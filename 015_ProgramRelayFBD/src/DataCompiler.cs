using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.Compiling;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Данные одного прохода анализа схемы: программа, в которую собираются элементы, элементы в
    /// порядке сборки, состояния портов и временные переменные, через которые значения выходов
    /// передаются между элементами.
    /// </summary>
    public sealed partial class DataCompiler
    {
        private readonly Dictionary<PortConnection, PortState> _portStates = new Dictionary<PortConnection, PortState>();
        private readonly List<(Element Element, ElementVariable[] Variables)> _insertingElementVariables = new List<(Element, ElementVariable[])>();
        private readonly List<Element> _endOfCycleElements = new List<Element>();
        private readonly List<IBuildingElement> _programBeginElements = new List<IBuildingElement>();
        private readonly List<IBuildingElement> _programEndElements = new List<IBuildingElement>();
        private readonly Dictionary<Guid, int> _intermediateVariableIndexes = new Dictionary<Guid, int>();

        public DataCompiler(ProgramCode program)
        {
            Program = program ?? throw new ArgumentNullException(nameof(program));
        }

        /// <summary>
        /// Программа, в которую собираются элементы.
        /// </summary>
        public ProgramCode Program { get; }

        /// <summary>
        /// Элементы схемы в порядке сборки.
        /// </summary>
        public List<IBuildingElement> ListElements { get; } = new List<IBuildingElement>();

        /// <summary>
        /// Выходные порты, значения которых уже собраны в программу.
        /// </summary>
        public List<PortConnection> HandledPorts { get; } = new List<PortConnection>();

        /// <summary>
        /// Элементы схемы по типу и функциональному блоку.
        /// </summary>
        public Dictionary<string, List<Element>> ListTypes { get; } = new Dictionary<string, List<Element>>();

        /// <summary>
        /// Пути вложения макросов, программа которых уже разобрана.
        /// </summary>
        public List<List<Guid>> HandledMacrosWithOrder { get; } = new List<List<Guid>>();

        public PortState GetPortState(PortConnection port)
        {
            if (!_portStates.TryGetValue(port, out var state))
            {
                state = new PortState();
                _portStates.Add(port, state);
                port.PortState = state;
            }

            return state;
        }

        /// <summary>
        /// Запись переменных, которые вставляются в программу сразу после элемента.
        /// </summary>
        public void AddInsertingElementVariables(Element element, params ElementVariable[] variables)
        {
            _insertingElementVariables.Add((element, variables));
        }

        public void CommitInsertingElementVariables()
        {
            foreach (var (element, variables) in _insertingElementVariables)
            {
                var index = ListElements.IndexOf(element);
                if (index < 0)
                {
                    continue;
                }

                ListElements.InsertRange(index + 1, variables);
            }

            _insertingElementVariables.Clear();
        }

        /// <summary>
        /// Элементы, которые разбираются после всех элементов схемы.
        /// </summary>
        public void AddToEndOfCycle(IEnumerable<Element> elements)
        {
            foreach (var element in elements)
            {
                if (!_endOfCycleElements.Contains(element))
                {
                    _endOfCycleElements.Add(element);
                }
            }
        }

        public IEnumerable<Element> GetElementsFromEndOfCycle()
        {
            return _endOfCycleElements.ToList();
        }

        public void RemoveFromEndOfCycle(Element element)
        {
            _endOfCycleElements.Remove(element);
        }

        public void AddElementToProgramBegin(IBuildingElement element)
        {
            _programBeginElements.Add(element);
        }

        public void AddElementToProgramEnd(IBuildingElement element)
        {
            _programEndElements.Add(element);
        }

        public bool TryGetIntermediateVariableIndexByOriginalVariableUId(Guid variableUId, out int variableIndex)
        {
            return _intermediateVariableIndexes.TryGetValue(variableUId, out variableIndex);
        }

        public void AddLinkBetweenOriginalAndIntermediateVariables(Guid variableUId, int variableIndex)
        {
            _intermediateVariableIndexes[variableUId] = variableIndex;
        }

        /// <summary>
        /// Новая переменная программы.
        /// </summary>
        public BaseVariable CreateNewVariable(VariableType type, StorageType storageType)
        {
            return Program.CreateVariable(Program.GetNextIndexVariable(), type, storageType);
        }

        /// <summary>
        /// Элементы в порядке сборки программы: начала программы, схемы и конца программы.
        /// </summary>
        public IEnumerable<IBuildingElement> GetAnalysisResult()
        {
            return _programBeginElements.Concat(ListElements).Concat(_programEndElements);
        }
    }
}
