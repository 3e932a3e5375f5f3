using System.Linq;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Временные переменные прохода анализа и переменные программы, в которые собираются
    /// переменные проекта.
    /// </summary>
    public sealed partial class DataCompiler
    {
        /// <summary>
        /// Элемент чтения новой временной переменной программы.
        /// </summary>
        public ElementVariable CreateTemporaryVariableElement(PortDataType portDataType)
        {
            return new ElementVariable(Program.GetNextIndexVariable(), portDataType, FB.LOAD);
        }

        /// <summary>
        /// Переменные, через которые значение выхода <paramref name="port"/> читается повторно.
        /// Возвращает true, когда переменная создана сейчас и ее запись нужно вставить после
        /// элемента выхода.
        /// </summary>
        public bool GetVariables(PortConnection port, PortDataType type, out ElementVariable destinationVariable, out ElementVariable indexVar)
        {
            var state = GetPortState(port);
            var isCreated = state.LoadingVariable == null;
            if (isCreated)
            {
                state.LoadingVariable = CreateTemporaryVariableElement(type);
                state.StoreVariable = new ElementVariable(state.LoadingVariable.IndexVariable, type, FB.STORE);
            }

            destinationVariable = state.LoadingVariable;
            indexVar = state.StoreVariable;
            return isCreated;
        }

        /// <summary>
        /// Номер временной переменной, в которую пишет блок записи с этим путем в схеме; -1, если
        /// блок пишет прямо в переменную.
        /// </summary>
        public int GetTemporaryVariableIndex(DomainLayer.NestedElementPath path)
        {
            return ListElements.OfType<ElementVarSTORE>()
                .FirstOrDefault(element => Equals(element.GetPathToRootElement(), path))?
                .GetIntermediateIndex() ?? -1;
        }

        /// <summary>
        /// Переменная программы, в которую собирается переменная проекта.
        /// </summary>
        public BaseVariable GetVariableByVariableDescriptor(BaseVariableInfo variableInfo)
        {
            return variableInfo.GetRealVariable(Program);
        }
    }
}
