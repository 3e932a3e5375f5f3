using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.VariableDescriptors;

/// <summary>
/// Отображает макропеременную в соответствующую симуляционную
/// </summary>
internal interface IMacroSimulationVariableInfo
{
    /// <summary>
    /// Получить симуляционную переменную по макропеременной
    /// </summary>
    BaseVariable GetSimulationVariable();
}
