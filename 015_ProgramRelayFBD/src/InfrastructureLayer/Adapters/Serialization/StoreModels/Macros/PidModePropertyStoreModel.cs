/*
 * Stores a PidMode as its underlying integer under type tag 10.
 */
using System;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Pid;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Macros;

public class PidModePropertyStoreModel : BaseMacroPropertyStoreModel
{
    public override int Discriminator => 10;
    public int Value { get; init; }

    internal static PidModePropertyStoreModel From(PidMode pidMode)
    {
        return new PidModePropertyStoreModel()
        {
            Value = (int)pidMode
        };
    }

    /// <summary>
    /// Enum.ToObject converts any stored integer, so an undefined number yields an unnamed PidMode
    /// value rather than an error.
    /// </summary>
    public PidMode CreatePidMode()
    {
        return (PidMode)Enum.ToObject(typeof(PidMode), Value);
    }
}
