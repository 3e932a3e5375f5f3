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
