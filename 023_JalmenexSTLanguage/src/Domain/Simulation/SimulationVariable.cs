/*
 * Holds the raw bytes of one variable during simulation, together with its StType, element size
 * and source file id. It is identified by a variable id paired with a function block instance id.
 * That pair is built once in the constructor and returned to the Entity base as the unique
 * attribute. Value is the only member that can be replaced afterwards.
 */
using DomainTemplates;
using StParser.Types;

namespace Jalmenex.STLanguage.Domain.Simulation
{
    public class SimulationVariable : Entity<FbVariableIdentificator>
    {
        public FbVariableIdentificator Identificator { get; }
        public byte[] Value { get; set; }
        public StType Type { get; }
        public int ElementTypeSize { get; }
        public string SourceFileId { get; }

        public SimulationVariable(int variableId, int fbInstanceId, byte[] value, StType type, int elementTypeSize, string sourceFileId)
        {
            Value = value;
            Type = type;
            ElementTypeSize = elementTypeSize;
            SourceFileId = sourceFileId;
            Identificator = new FbVariableIdentificator(variableId, fbInstanceId);
        }

        protected override FbVariableIdentificator GetUniqueAttribute()
        {
            return Identificator;
        }
    }
}
