/*
 * Builds the storable form of a macro document. The drawing part comes from the snapshot plus the
 * given elements, connectors and comment shapes, and the metadata comes from the separate
 * MacroMetaData argument.
 */
using System.Collections.Generic;
using System.Text;
using System;
using Nevron.Diagram;
using ProgramRelayFBD.DomainLayer.DrawingDocumentAggregate;
using ProgramRelayFBD.DomainLayer.Macroes;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Macros;

public class MacroStoreModel : BaseDocumentStoreModel
{
    public override int Discriminator => 2;
    public DrawingDocumentStoreModel DocumentModel { get; init; }
    /// <summary>
    /// Holds the snapshot password encoded as UTF-16 (Encoding.Unicode) bytes and passed through
    /// CryptoService.Encrypt; a null password stays null.
    /// </summary>
    public byte[] Password { get; init; }
    /// <summary>
    /// Not nullable here, unlike the last-update id on element macros.
    /// </summary>
    public Guid LastUpdatingId { get; init; }
    public MacroMetaDataStoreModel MetaData { get; init; }

    internal static MacroStoreModel From(MacroDocumentSnapshot snapshot, IEnumerable<Element> elements,
        IEnumerable<Connector> connectors, IEnumerable<NTextShape> commentBlocks,
        MacroMetaData macroMetaData)
    {
        return new MacroStoreModel()
        {
            DocumentModel =
                DrawingDocumentStoreModel.From(snapshot.DocumentSnapshot, elements, connectors, commentBlocks),
            Password = snapshot.Password != null
                ? CryptoService.Encrypt(Encoding.Unicode.GetBytes(snapshot.Password))
                : null,
            LastUpdatingId = snapshot.LastUpdatingId,
            MetaData = MacroMetaDataStoreModel.From(macroMetaData)
        };
    }
}
