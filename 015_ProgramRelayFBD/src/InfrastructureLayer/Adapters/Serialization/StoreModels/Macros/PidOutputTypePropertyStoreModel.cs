/*
 * Stores a PID OutputType as its underlying integer under type tag 11. With no access modifier,
 * the class is internal to its assembly.
 */
using System;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Pid;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Macros;

class PidOutputTypePropertyStoreModel : BaseMacroPropertyStoreModel
{
    public override int Discriminator => 11;
    public int Value { get; init; }

    internal static PidOutputTypePropertyStoreModel From(OutputType pidMode)
    {
        return new PidOutputTypePropertyStoreModel()
        {
            Value = (int)pidMode
        };
    }

    /// <summary>
    /// Undefined integers come back as unnamed OutputType values without an error.
    /// </summary>
    public OutputType CreateOutputType()
    {
        return (OutputType)Enum.ToObject(typeof(OutputType), Value);
    }
}
