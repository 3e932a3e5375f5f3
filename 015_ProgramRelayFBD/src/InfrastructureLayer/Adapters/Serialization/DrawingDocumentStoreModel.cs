/*
 * Builds the saved form of a whole drawing document from a domain snapshot plus the live elements,
 * connectors and comment shapes. Each collection is translated item by item into an array of store
 * models, and rectangles are converted to RectangleF. The version strings, device value and key
 * file name are copied straight from the snapshot.
 */
using Nevron.Diagram;
using ProgramRelayFBD.DomainLayer.DrawingDocumentAggregate;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Connectors;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Variables;
using System.Drawing;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization;

public class DrawingDocumentStoreModel
{
    #region Свойства

    public Guid UniqueId { get; init; }

    public RectangleF Bounds { get; init; }

    public string ApplicationVersionCreated { get; init; }

    public string LastChangingApplicationVersion { get; init; }

    /// <summary>
    /// Polymorphic array typed by the abstract base; each entry carries the integer Discriminator
    /// of its subclass.
    /// </summary>
    public BaseElementStoreModel[] Elements { get; init; }

    public BaseVariableStoreModel[] Variables { get; init; }

    public VariableCatalogSectionStoreModel[] VariableCatalogSections { get; init; }

    public BaseConnectorStoreModel[] ConnectorModels { get; init; }

    public CommentBlockStoreModel[] CommentBlockModels { get; init; }

    public string DevValue { get; init; }

    public RectangleF WorkRectangle { get; init; }

    public string KeyFileName { get; init; }

    #endregion

    #region Методы

    internal static DrawingDocumentStoreModel From(DrawingDocumentSnapshot snapshot,
        IEnumerable<Element> elements,
        IEnumerable<Connector> connectors,
        IEnumerable<NTextShape> commentBlocks)
    {
        return new DrawingDocumentStoreModel
        {
            UniqueId = snapshot.UniqueId,
            Bounds = snapshot.Bounds.ToRectangleF(),
            ApplicationVersionCreated = snapshot.ApplicationVersionCreated,
            Elements = elements.Select(DrawingDocumentTranslator.To).ToArray(),
            Variables = snapshot.VariableInfos.Select(StoreModels.Variables.VariableTranslator.To).ToArray(),
            VariableCatalogSections = snapshot.VariableCatalogSections.Select(VariableCatalogTranslator.To).ToArray(),
            ConnectorModels = connectors.Where(item => item.ToShape != null && item.FromShape != null).Select(DrawingDocumentTranslator.To).ToArray(),
            CommentBlockModels = commentBlocks.Select(CommentBlockStoreModel.From).ToArray(),
            DevValue = snapshot.DeviceDescription.Dev,
            LastChangingApplicationVersion = snapshot.LastChangingApplicationVersion,
            WorkRectangle = snapshot.WorkRectangle.ToRectangleF(),
            KeyFileName = snapshot.KeyFileName,
        };
    }

    #endregion
}
