/*
 * Holds the state shared by every stored diagram element: identity, title, position, font,
 * comment, display name overrides, function block type, primitives and ports. From flattens an
 * ElementSnapshot into these properties, and CreateElementSnapshot rebuilds one. The derived store
 * models nest this model as ElementModel, and their own From and Create methods call these two.
 */
using System.Drawing;
using Nevron.Diagram;
using Nevron.GraphicsCore;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Primitives;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization;

public class ElementStoreModel
{
	/// <summary>
	/// Written into Version on every save; CreateElementSnapshot does not read Version back.
	/// </summary>
	private const int CurrentVersion = 0;
	public int Version { get; init; }
	public Guid UniqueId { get; init; }
	public string Title { get; init; }
	public string Descriptor { get; init; }
	public PointF Location { get; init; }
	public bool IsInvertOutput { get; init; }
	public float FontSize { get; init; }
	public string Comment { get; init; }
	/// <summary>
	/// PropertyNames, OldDisplayNames and NewDisplayNames are parallel arrays: index i of each
	/// belongs to the same override. All three are null when the snapshot has no overrides.
	/// </summary>
	public string[] PropertyNames { get; init; }
	public string[] OldDisplayNames { get; init; }
	public string[] NewDisplayNames { get; init; }
	public Jalmenex.ProgrammableRelay.FB FbType { get; init; }
	public BasePrimitiveStoreModel[] Primitives { get; init; }
	public PortStoreModel[] Ports { get; init; }
	public bool IsAddToMacroProperty { get; init; }
	public int ZOrder { get; init; }

	/// <summary>
	/// Each primitive goes through PrimitiveTranslator.To and each port through
	/// PortStoreModel.From, keeping the snapshot's order.
	/// </summary>
	internal static ElementStoreModel From(ElementSnapshot snapshot) =>
		new() {
			      Version = CurrentVersion,
			      UniqueId = snapshot.UniqueId,
			      Location = snapshot.Location.ToPointF(),
			      Descriptor = snapshot.Descriptor,
			      IsInvertOutput = snapshot.IsInvertOutput,
			      Title = snapshot.Title,
			      FontSize = snapshot.FontSize,
			      Comment = snapshot.Comment,
			      PropertyNames = snapshot.DisplayNameOverrides?.Select(item => item.Name).ToArray() ?? null,
			      OldDisplayNames = snapshot.DisplayNameOverrides?.Select(item => item.OldDisplayName).ToArray() ?? null,
			      NewDisplayNames = snapshot.DisplayNameOverrides?.Select(item => item.NewDisplayName).ToArray() ?? null,
			      FbType = snapshot.FbType,
			      Primitives = snapshot.Primitives.Select(PrimitiveTranslator.To).ToArray(),
			      Ports = snapshot.Ports.Select(PortStoreModel.From).ToArray(),
			      IsAddToMacroProperty = snapshot.IsAddToMacroProperty,
			      ZOrder = snapshot.ZOrder
		      };

	/// <summary>
	/// Overrides are rebuilt by index. For example, PropertyNames ["A","B"], OldDisplayNames
	/// ["a","b"] and NewDisplayNames ["x","y"] give items (A,a,x) and (B,b,y). The two display name
	/// arrays must therefore be at least as long as PropertyNames. A null PropertyNames yields an
	/// empty override list, but a null Primitives or Ports makes Select throw.
	/// </summary>
	internal ElementSnapshot CreateElementSnapshot() =>
		new(UniqueId, Title, new NPointF(Location), Descriptor, IsInvertOutput, FontSize, Comment,
		    PropertyNames?.Select((item, i) => new ListPropertiesControl.Item(item, OldDisplayNames[i], NewDisplayNames[i]))
		    ?? Enumerable.Empty<ListPropertiesControl.Item>(), FbType, Primitives.Select(PrimitiveTranslator.From),
		    Ports.Select(item => item.CreatePort()), IsAddToMacroProperty, ZOrder);
}
