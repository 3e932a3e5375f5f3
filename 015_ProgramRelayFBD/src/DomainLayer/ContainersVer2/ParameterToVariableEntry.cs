using System;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.ContainersVer2;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

/// <summary>
/// A variable of the program and the container parameter that it takes its value from or gives
/// it to. Entries of one parameter are equal, so grouping them counts the pins of the parameter.
/// </summary>
public sealed class ParameterToVariableEntry : IEquatable<ParameterToVariableEntry>
{
    public ParameterToVariableEntry(BaseVariable variable, ParameterLocation parameterLocation)
    {
        Variable = variable ?? throw new ArgumentNullException(nameof(variable));
        ParameterLocation = parameterLocation ?? throw new ArgumentNullException(nameof(parameterLocation));
    }

    public BaseVariable Variable { get; }

    public ParameterLocation ParameterLocation { get; }

    public bool Equals(ParameterToVariableEntry other) =>
        other is not null && ParameterLocation.Equals(other.ParameterLocation);

    public override bool Equals(object obj) => Equals(obj as ParameterToVariableEntry);

    public override int GetHashCode() => ParameterLocation.GetHashCode();
}
