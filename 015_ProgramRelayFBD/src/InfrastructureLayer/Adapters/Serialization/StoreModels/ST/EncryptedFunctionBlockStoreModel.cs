/*
 * Holds an encrypted function block as raw bytes, with discriminator 4.
 */
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.ST;

internal class EncryptedFunctionBlockStoreModel : BaseProgramElementStoreModel
{
    public EncryptedFunctionBlockStoreModel(IEnumerable<byte> content)
    {
        // ToArray copies the sequence into a new array, so later changes to the caller's
        // collection do not reach Content.
        this.Content = content.ToArray();
    }

    public byte[] Content { get; init; }
    public override int Discriminator => 4;
}
