using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.References;

/// <summary>
/// Интерфейс ссылки в составном коненейнере и связанном с ней действием
/// </summary>
public interface IReferenceFromComplexContainer
{
    /// <summary>
    /// Action to apply to the referenced variable.
    /// </summary>
    ReferenceAction ReferenceAction { get; }
}
