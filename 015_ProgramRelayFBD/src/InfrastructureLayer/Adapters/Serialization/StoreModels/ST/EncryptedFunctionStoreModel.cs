/*
 * Holds an encrypted function as raw bytes, with discriminator 3; the constructor copies the given
 * sequence into a new array.
 */
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.ST;

internal sealed class EncryptedFunctionStoreModel : BaseProgramElementStoreModel
{
    public EncryptedFunctionStoreModel(IEnumerable<byte> content)
    {
        this.Content = content.ToArray();
    }
    
    public byte[] Content { get; init; }
    public override int Discriminator => 3;
}
