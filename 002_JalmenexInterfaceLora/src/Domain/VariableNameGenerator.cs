using System.Linq;

namespace Jalmenex.InterfaceLora.Domain;

/// <summary>
/// Создание имени для новой переменной
/// </summary>
internal sealed class VariableNameGenerator
{
    private const string DefaultVariableName = "Lora";
    private const string ReadPostfix = "_R";
    private const string WritePostfix = "_W";
    private const int PostfixLength = 2;

    /// <summary>
    /// Создать имя для новой переменной
    /// </summary>
    /// <param name="mode">Режим переменной</param>
    /// <param name="device">Модель устройства</param>
    /// <returns>Имя новой переменной</returns>
    public string Generate(VariableMode mode, LoraDeviceModel device)
    {
        // Any mode other than Read or Write falls back to the read postfix.
        var postfix = mode switch
        {
            VariableMode.Read => ReadPostfix,
            VariableMode.Write => WritePostfix,
            _ => ReadPostfix
        };

        // The index is shared across modes because both use the prefix "Lora". If Lora1_R and
        // Lora3_W exist, the next name is Lora2_R.
        var index = GetNextFreeIndex(device, DefaultVariableName);

        return $"{DefaultVariableName}{index}{postfix}";
    }


    /// <summary>
    /// Изменить постфикс имени переменной в зависимости от её режима.
    /// </summary>
    /// <param name="mode">Режим</param>
    /// <param name="variableName">Имя переменной</param>
    /// <returns>Новое имя переменной</returns>
    public string ChangeVariableNameByMode(VariableMode mode, string variableName)
    {
        // Here any mode other than Read gets the write postfix.
        var postfix = mode == VariableMode.Read ? ReadPostfix : WritePostfix;

        if (variableName.EndsWith(ReadPostfix) == false && variableName.EndsWith(WritePostfix) == false)
        {
            return variableName + postfix;
        }

        // Both postfixes are two characters long, so removing postfix.Length characters strips
        // either one. Lora2_R changed to Write becomes Lora2_W.
        return variableName.Remove(variableName.Length - postfix.Length, postfix.Length) + postfix;
    }

    /// <summary>
    /// Добавить индекс к имени переменной. При этом сохранит постфикс, если он есть
    /// </summary>
    /// <param name="index">Индекс</param>
    /// <param name="variableName">Имя переменной</param>
    /// <returns>Имя переменной с индексом</returns>
    public string AddIndexToVariableName(int index, string variableName)
    {
        // A name without a postfix simply gets the index appended. With a postfix, the index goes
        // before it: Temp_R with 3 becomes Temp3_R.
        if (variableName.EndsWith(ReadPostfix) == false && variableName.EndsWith(WritePostfix) == false)
        {
            return $"{variableName}{index}";
        }

        var postfix = variableName.Substring(variableName.Length - PostfixLength, PostfixLength);
        var basePart = variableName.Remove(variableName.Length - PostfixLength, PostfixLength);
        return $"{basePart}{index}{postfix}";
    }

    /// <summary>
    /// Добавить к имени переменной разделитель и наименьший индекс, не использующийся в других переменных с таким же префиксом.
    /// При этом сохранит постфикс, если он есть
    /// </summary>
    /// <param name="device">Модель устройства</param>
    /// <param name="variableName">Имя переменной</param>
    /// <param name="separator">Разделитель</param>
    /// <returns>Новое имя для переменной</returns>
    public string AddNextFreeIndexToVariableName(LoraDeviceModel device, string variableName, string separator = "-")
    {
        // The postfix is cut off before searching, so indexes are shared by the read and write
        // forms. If Pump-1_R exists, Pump_W becomes Pump-2_W.
        var cutPostfix = variableName.EndsWith(ReadPostfix) || variableName.EndsWith(WritePostfix);
        var baseName = cutPostfix ? variableName.Remove(variableName.Length - PostfixLength, PostfixLength) : variableName;
        var index = GetNextFreeIndex(device, baseName + separator);

        if (cutPostfix == false)
        {
            return $"{baseName}{separator}{index}";
        }

        return $"{baseName}{separator}{index}{variableName.Substring(variableName.Length - PostfixLength, PostfixLength)}";
    }


    private static int GetNextFreeIndex(LoraDeviceModel device, string variableName)
    {
        // Matching is by prefix only. A name with the prefix but no digits right after it counts
        // as index 0, which never blocks anything because the search starts at 1.
        var busyIndexes = device.Variables.Select(item => item.Name)
            .Where(item => item.StartsWith(variableName))
            .Select(item => item.Skip(variableName.Length).TakeWhile(char.IsDigit).ToArray())
            .Select(item => int.TryParse(new string(item), out var i) ? i : 0)
            .ToHashSet();

        // The result is the smallest positive index not in use. The loop ends because the set is
        // finite.
        var index = 1;
        while (true)
        {
            if (busyIndexes.Contains(index) == false)
            {
                return index;
            }

            index++;
        }
    }
}
