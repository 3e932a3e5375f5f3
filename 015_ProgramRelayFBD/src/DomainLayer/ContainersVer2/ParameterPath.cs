/*
 * Builds and compares the path under which a container parameter is shown: the container name, the
 * names of the catalogs leading to it joined by "->", and the parameter's display name.
 * FromParameterLocation finds the parameter's DESCRIPTOR by unique id, searches the container's
 * catalog tree depth-first for the NODE that refers to that descriptor, and turns every name into
 * the descriptor's current-culture display name, passed through an optional converter. Snapshots
 * carry the same three strings out for storage and back in.
 */
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Jalmenex.DeviceContainersVer2;
using Jalmenex.DeviceContainersVer2.Entities;
using Jalmenex.ProgrammableRelay.ContainersVer2;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

/// <summary>
/// Where a parameter of a container stands for the user: the container, the names of the catalogs
/// down to it, and its own name.
/// </summary>
public sealed class ParameterPath : IEquatable<ParameterPath>
{
	private const string Separator = "->";

	public string ParameterName { get; }

	public string ContainerName { get; }

	public string PathFromCatalogNames { get; }

	public ParameterPath(string parameterName, string containerName, string pathFromCatalogNames)
	{
		ParameterName = parameterName;
		ContainerName = containerName;
		PathFromCatalogNames = pathFromCatalogNames;
	}

	public static ParameterPath FromSnapshot(ParameterPathSnapshot snapshot) =>
		new(snapshot.ParameterName, snapshot.ContainerName, snapshot.PathFromCatalogNames);

	/// <summary>
	/// The path of the parameter in the catalogs of the container, below its root catalog. The
	/// converter, when given, turns the names written in the container into the names shown.
	/// </summary>
	public static ParameterPath FromParameterLocation(ParameterLocation location, ContainerDescriptor container, TypeConverter nameConverter)
	{
		var descriptors = container.GetDescriptorsSections().GetItemWithChildren().GetNodes("DESCRIPTOR").ToList();
		// If no descriptor has the location's ParameterId, this throws InvalidOperationException
		// carrying the location's text.
		var descriptor = descriptors.FirstOrDefault(item => new DescriptorSection(item).GetUniqueId() == location.ParameterId)
		                 ?? throw new InvalidOperationException(location.ToString());

		string GetName(string descriptorName)
		{
			// Descriptor names are matched ignoring case. An unknown name, or one without a
			// display name, is kept as written, and the converter then runs on it with the
			// invariant culture.
			var item = descriptors.FirstOrDefault(section => string.Equals(section.OpeningAttributes, descriptorName, StringComparison.OrdinalIgnoreCase));
			var name = item == null ? descriptorName : new DescriptorSection(item).GetCurrentCultureDisplayName() ?? descriptorName;
			return nameConverter == null ? name : (string)nameConverter.ConvertFrom(null, CultureInfo.InvariantCulture, name);
		}

		// Returns the names of the nested catalogs from this catalog down to the one holding the
		// parameter, or null when this subtree lacks it. The catalog passed in adds no name of its
		// own, so for root > Inputs > Analog > parameter the result is [Inputs, Analog].
		List<string> FindCatalogs(DescriptionItem catalog)
		{
			if (catalog.Children.GetNodes("NODE").Any(node => string.Equals(node.GetPropertyValue("DESCRIPTOR"), descriptor.OpeningAttributes, StringComparison.OrdinalIgnoreCase)))
				return new List<string>();

			foreach (var nested in catalog.Children.GetNodes("NODE_KAT"))
			{
				var path = FindCatalogs(nested);
				if (path != null)
				{
					// Prepending while the recursion unwinds keeps the outermost catalog first.
					path.Insert(0, GetName(nested.GetPropertyValue("DESCRIPTOR")));
					return path;
				}
			}

			return null;
		}

		// The first root catalog that contains the parameter wins. If none does, the list is
		// empty, so the path text is empty and GetFullPath returns only the name.
		var catalogs = container.GetNodeCatalogs().Select(FindCatalogs).FirstOrDefault(path => path != null) ?? new List<string>();

		return new ParameterPath(GetName(descriptor.OpeningAttributes), location.ContainerName, string.Join(Separator, catalogs));
	}

	public ParameterPathSnapshot CreateSnapshot() => new(ContainerName, ParameterName, PathFromCatalogNames);

	public ParameterPath ChangeParameterName(string parameterName) => new(parameterName, ContainerName, PathFromCatalogNames);

	/// <summary>
	/// The catalogs and the parameter, joined by "->"; a parameter at the root has no catalogs.
	/// </summary>
	public string GetFullPath() =>
		string.IsNullOrEmpty(PathFromCatalogNames) ? ParameterName : PathFromCatalogNames + Separator + ParameterName;

	public bool Equals(ParameterPath other) =>
		other != null
		&& string.Equals(ParameterName, other.ParameterName, StringComparison.Ordinal)
		&& string.Equals(ContainerName, other.ContainerName, StringComparison.Ordinal)
		&& string.Equals(PathFromCatalogNames, other.PathFromCatalogNames, StringComparison.Ordinal);

	public override bool Equals(object obj) => Equals(obj as ParameterPath);

	/// <summary>
	/// Leaves out PathFromCatalogNames, so equal paths still get equal hashes, and paths that
	/// differ only by catalogs share one.
	/// </summary>
	public override int GetHashCode() => (ContainerName?.GetHashCode() ?? 0) * 397 ^ (ParameterName?.GetHashCode() ?? 0);

	public override string ToString() => GetFullPath();
}

public sealed class ParameterPathSnapshot
{
	public string ContainerName { get; }

	public string ParameterName { get; }

	public string PathFromCatalogNames { get; }

	public ParameterPathSnapshot(string containerName, string parameterName, string pathFromCatalogNames)
	{
		ContainerName = containerName;
		ParameterName = parameterName;
		PathFromCatalogNames = pathFromCatalogNames;
	}
}
