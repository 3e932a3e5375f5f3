using System.Collections.Generic;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.VariableTable;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable;

/// <summary>
/// Вью, реализующая обновление ограничений для параметров маппинга
/// </summary>
public interface IRefreshMappingParameterViewModel
{
    /// <summary>
    /// Обновляет ограничения вьюмодели маппинга в соответствии с типом маппинга
    /// </summary>
    /// <param name="mappingType">Тип маппинга, по которому параметры будут отбираться</param>
    /// <param name="minimum">Минимальное значение параметра</param>
    /// <param name="maximum">Максимальное значение параметра</param>
    /// <param name="enumValues">Допустимые значения</param>
    public void RefreshByMappingType(MappingType mappingType, string minimum, string maximum, List<(ushort Order, string Value)> enumValues);
    /// <summary>
    /// Обновляет ограничения вьюмодели маппинга по переданным значениям
    /// </summary>
    /// <param name="minimum">Минимальное значение параметра</param>
    /// <param name="maximum">Максимальное значение параметра</param>
    public void RefreshByEnumValues(string minimum, string maximum);
}
