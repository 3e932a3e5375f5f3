namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Macros;

/// <summary>
/// Stored macro property kind; each value is the Discriminator of its store model, so members
/// keep their values and new kinds go at the end.
/// </summary>
public enum MacroPropertyDiscriminator
{
    None = 0,
    TimeScale,
    ValuePropertyScale,
    ValueProperty,
    ListPropertiesControlItems,
    Boolean,
    NestedMacroProperties,
    ValuePropertyClock,
    ValuePropertyWeek,
    VariableType,
    PidMode,
    PidOutputType
}
