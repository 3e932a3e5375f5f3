using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.ApplicationLayer;

public class SortVariableDescriptorsService
{
    /// <summary>
    /// Выполняет сортировку дескрипторов переменных в порядке добавления переменных в генератор
    /// </summary>
    /// <param name="variableDescriptors">Коллекция дескрипторов переменных для сортировки</param>
    /// <param name="program">Результат компиляции</param>
    /// <returns>Сортированная коллекция дескрипторов переменных</returns>
    public IEnumerable<IVariableDescriptor> SortByGeneratorCollectionIndex(IEnumerable<IVariableDescriptor> variableDescriptors, ProgramCode program)
    {
        // Maps each generator variable Id to its position, e.g. variables A, B, C give A→0, B→1,
        // C→2. Duplicate Ids make ToDictionary throw.
        var variableDictionary = program.Generator.GetVariables().Select((variable, i) => (variable.Id, i)).ToDictionary(item => item.Id, item => item.i);
        // A descriptor whose variable is not in the generator throws KeyNotFoundException while
        // enumerating; the sort is lazy and runs only when the result is iterated.
        foreach (var d in variableDescriptors.Select(item => (item, item.GetVariable(program))).OrderBy(item => variableDictionary[item.Item2.Id]))
            yield return d.item;
    }
}
