using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using ProgramRelayFBD.DomainLayer.ST;

namespace ProgramRelayFBD.ApplicationLayer.ST.BoundaryObjects
{
  /// <summary>
  /// Header of an exported program element. The input arrays are parallel: index i of names,
  /// display names, types and ranges describes the same input. The output arrays follow the same
  /// rule.
  /// </summary>
  public class ExtensionProgramElementMetaData
  {
    public string Name { get; }
    
    public bool HasPassword { get; }

    public DateTime? CreationDateTime { get; }

    public DateTime ModificationDateTime { get; }

    public string[] InputVariableNames { get; }

    public string[] InputVariableDisplayNames { get; }

    public int[] InputVariableTypes { get; }

    public IReadOnlyList<ArrayRange>[] InputArrayRangesData { get; }

    public string[] OutputVariableNames { get; }

    public string[] OutputVariableDisplayNames { get; }

    public int[] OutputVariableTypes { get; }

    public IReadOnlyList<ArrayRange>[] OutputArrayRangesData { get; }

    public Image Screenshot { get; }
    
    /// <summary>
    /// Метка изменения макроса. При экспорте пользовательских функций и функциональных блоков
    /// меняется только часть сборки с ними. Таким образом нужно при импортировании проставлять
    /// ID элементов одинаковые, чтобы при загрузке макроса в программируемое реле, прибор в
    /// меню графического редактора мог заменить старые элементы на новые, прозрачно для
    /// пользователя.
    /// Для этого и нужна эта метка. Если она не совпадает, значит макрос изменился, а
    /// пользовательские элементы, в нём использованные, перегенерировались.
    /// </summary>
    public Guid ModificationLabel { get; }

    /// <summary>
    /// The matching sequences must have the same length and order. The constructor does not check
    /// this, so a mismatch pairs the wrong name with the wrong type.
    /// </summary>
    public ExtensionProgramElementMetaData(string name, bool hasPassword, DateTime? creationDateTime,
      DateTime modificationDateTime,
      IEnumerable<string> inputVariableNames, IEnumerable<string> inputVariableDisplayNames, IEnumerable<int> inputVariableTypes,
      IEnumerable<IReadOnlyList<ArrayRange>> inputArrayRangesData,
      IEnumerable<string> outputVariableNames, IEnumerable<string> outputVariableDisplayNames, IEnumerable<int> outputVariableTypes,
      IEnumerable<IReadOnlyList<ArrayRange>> outputArrayRangesData,
      Image screenshot, Guid modificationLabel)
    {
      Name = name;
      HasPassword = hasPassword;
      CreationDateTime = creationDateTime;
      ModificationDateTime = modificationDateTime;
      Screenshot = screenshot;
      ModificationLabel = modificationLabel;
      // Each sequence is copied into an array. Any null sequence throws an ArgumentNullException.
      InputVariableNames = inputVariableNames.ToArray();
      InputVariableDisplayNames = inputVariableDisplayNames.ToArray();
      InputVariableTypes = inputVariableTypes.ToArray();
      InputArrayRangesData = inputArrayRangesData.ToArray();
      OutputVariableNames = outputVariableNames.ToArray();
      OutputVariableDisplayNames = outputVariableDisplayNames.ToArray();
      OutputVariableTypes = outputVariableTypes.ToArray();
      OutputArrayRangesData = outputArrayRangesData.ToArray();
    }
  }
}
