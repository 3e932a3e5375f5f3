using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.SchemeModels;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;
using ProgramRelayFBD.Elements.DynamicElements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2
{
    /// <summary>
    /// Переменные, которые вошли в компилируемую программу, с блоком схемы, в котором каждая
    /// стоит. Входы и выходы делятся на биты маски (блок работает с маской битов) и остальные;
    /// биты маски идут по возрастанию своего индекса на шине.
    /// </summary>
    internal sealed class CompilingVariableInfoRepository : ICompilingVariableInfoRepository
    {
        private readonly Dictionary<Guid, (BaseVariableInfo Variable, Element Container)> _variables =
            new Dictionary<Guid, (BaseVariableInfo Variable, Element Container)>();

        public bool Contains(Guid variableInfoUId) => _variables.ContainsKey(variableInfoUId);

        public BaseVariableInfo LoadByUniqueId(Guid variableInfoUId)
        {
            return _variables.TryGetValue(variableInfoUId, out var item)
                ? item.Variable
                : throw new KeyNotFoundException(variableInfoUId.ToString());
        }

        /// <summary>
        /// Переменная, уже сохраненная с другим блоком, остается с первым.
        /// </summary>
        public void Store(BaseVariableInfo variableInfo, Element container)
        {
            if (variableInfo == null) throw new ArgumentNullException(nameof(variableInfo));
            if (!_variables.ContainsKey(variableInfo.UniqueId))
            {
                _variables.Add(variableInfo.UniqueId, (variableInfo, container));
            }
        }

        public IEnumerable<BaseVariableInfo> LoadAll() => _variables.Values.Select(item => item.Variable).ToList();

        public IEnumerable<BaseInputVariableInfo> LoadInputVariablesForBitMask(ProgramCode program)
        {
            var bitMask = new InputElementAsBitMaskSpecification(program);
            return LoadInputs(item => item is BaseInputDynamicElement element && bitMask.IsSatisfied(element))
                .OrderBy(item => item.GetGlobalVariableIndex())
                .ToList();
        }

        public IEnumerable<BaseInputVariableInfo> LoadInputVariablesButBitMask(ProgramCode program)
        {
            var bitMask = new InputElementAsBitMaskSpecification(program);
            return LoadInputs(item => !(item is BaseInputDynamicElement element && bitMask.IsSatisfied(element))).ToList();
        }

        public IEnumerable<BaseOutputVariableInfo> LoadOutputVariablesForBitMask(ProgramCode program)
        {
            var bitMask = new OutputElementAsBitMaskSpecification(program);
            return LoadOutputs(item => item is BaseOutputDynamicElement element && bitMask.IsSatisfied(element))
                .OrderBy(item => item.GetGlobalVariableIndex())
                .ToList();
        }

        public IEnumerable<BaseOutputVariableInfo> LoadOutputVariablesButBitMask(ProgramCode program)
        {
            var bitMask = new OutputElementAsBitMaskSpecification(program);
            return LoadOutputs(item => !(item is BaseOutputDynamicElement element && bitMask.IsSatisfied(element))).ToList();
        }

        private IEnumerable<BaseInputVariableInfo> LoadInputs(Func<Element, bool> containerFilter)
        {
            return _variables.Values
                .Where(item => item.Variable is BaseInputVariableInfo && containerFilter(item.Container))
                .Select(item => (BaseInputVariableInfo)item.Variable);
        }

        private IEnumerable<BaseOutputVariableInfo> LoadOutputs(Func<Element, bool> containerFilter)
        {
            return _variables.Values
                .Where(item => item.Variable is BaseOutputVariableInfo && containerFilter(item.Container))
                .Select(item => (BaseOutputVariableInfo)item.Variable);
        }
    }
}
