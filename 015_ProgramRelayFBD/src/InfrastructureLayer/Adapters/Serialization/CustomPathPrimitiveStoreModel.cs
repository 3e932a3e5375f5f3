/*
 * Converts a Nevron custom path to and from a plain storable shape: the points become PointF
 * values, and the point types and style sheet name are kept alongside them.
 */
using System.Drawing;
using Nevron.Diagram;
using Nevron.GraphicsCore;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Primitives;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization;

public class CustomPathPrimitiveStoreModel : BasePrimitiveStoreModel
{
	public PointF[] Points { get; init; }
	public byte[] PointTypes { get; init; }
	public string StyleSheetName { get; init; }
	/// <summary>
	/// Fixed constant for this primitive type; the shown element store models use 1, 2, 3 and 7.
	/// </summary>
	public override int Discriminator => 1;

	/// <summary>
	/// PointTypes is taken from the path's lIl1II111I member as it stands, so it lines up index by
	/// index with Points.
	/// </summary>
	internal static CustomPathPrimitiveStoreModel From(NCustomPath p) =>
		new() {
			      Points = p.Points.Select(item => item.ToPointF()).ToArray(), PointTypes = p.lIl1II111I,
			      StyleSheetName = p.StyleSheetName
		      };

	/// <summary>
	/// Always rebuilds the path as PathType.ClosedFigure, and a null StyleSheetName becomes an
	/// empty string.
	/// </summary>
	public NCustomPath CreatePrimitive()
	{
		NCustomPath path = new(Points.Select(item => new NPointF(item)).ToArray(), PointTypes, PathType.ClosedFigure);
		path.StyleSheetName = StyleSheetName ?? string.Empty;
		return path;
	}
}
