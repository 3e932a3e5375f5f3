/*
 * Holds a macro as a raw byte array under discriminator 4; the constructor copies the given byte
 * sequence into a new array.
 */
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Macros;

public class EncryptedMacroStoreModel : BaseDocumentStoreModel
{
    public byte[] Content { get; init; }

    public override int Discriminator => 4;

    public EncryptedMacroStoreModel(IEnumerable<byte> content) => Content = content.ToArray();
}
