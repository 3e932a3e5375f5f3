/*
 * Keeps variables in an ordered list copied from the given sequence. Adds reject a UniqueId
 * already present, and positions are set by inserting after another variable's id.
 */
using System.Linq;
using ProgramRelayFBD.DomainLayer.Exceptions;

namespace ProgramRelayFBD.DomainLayer;

/// <summary>
/// Репозиторий переменных над списком переменных, например над переменными, собранными при
/// компиляции
/// </summary>
public sealed class VariableInfoRepository : IVariableInfoRepository
{
    private readonly List<BaseVariableInfo> _variables;

    public VariableInfoRepository(IEnumerable<BaseVariableInfo> variables)
    {
        _variables = variables.ToList();
    }

    /// <summary>
    /// Null when no variable has the id.
    /// </summary>
    public BaseVariableInfo GetByUniqueId(Guid uniqueId) =>
        _variables.FirstOrDefault(item => item.UniqueId == uniqueId);

    public void Add(BaseVariableInfo variableInfo)
    {
        if (ContainsByUniqueId(variableInfo.UniqueId))
        {
            throw new VariableInfoException(variableInfo.NameVariable);
        }

        _variables.Add(variableInfo);
    }

    public void AddAfter(BaseVariableInfo variableInfo, Guid insertAfterVariableId)
    {
        if (ContainsByUniqueId(variableInfo.UniqueId))
        {
            throw new VariableInfoException(variableInfo.NameVariable);
        }

        // FindIndex gives -1 for an unknown id, so the variable then goes to the front of the
        // list.
        _variables.Insert(_variables.FindIndex(item => item.UniqueId == insertAfterVariableId) + 1, variableInfo);
    }

    /// <summary>
    /// Returns a new array, so callers cannot alter the list through it.
    /// </summary>
    public IEnumerable<BaseVariableInfo> GetAll() => _variables.ToArray();

    public bool Remove(BaseVariableInfo variableInfo) => _variables.Remove(variableInfo);

    public void ChangePosition(Guid sourceVariableId, Guid insertAfterVariableId)
    {
        var variable = GetByUniqueId(sourceVariableId);
        if (variable == null || sourceVariableId == insertAfterVariableId)
        {
            return;
        }

        // Removed before the target is looked up, so its index is that of the shortened list; a
        // missing source, or a move after itself, changes nothing.
        _variables.Remove(variable);
        _variables.Insert(_variables.FindIndex(item => item.UniqueId == insertAfterVariableId) + 1, variable);
    }

    public bool ContainsByUniqueId(Guid uniqueId) => _variables.Any(item => item.UniqueId == uniqueId);

    public void Clear() => _variables.Clear();
}
