/*
 * Holds one container parameter bound to a relay variable: its display path, its unique id in the
 * container and, optionally, its minimum and maximum values as text. Identity rests on the unique
 * id and the container name, so renaming through ChangeParameterName yields a new object that
 * still equals the old one. Snapshots carry the path snapshot, the id and the range, so
 * FromSnapshot rebuilds the same object.
 */
namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

/// <summary>
/// A parameter of a container bound to a variable of the relay. A parameter that is read has the
/// range of its values; one that is written has none.
/// </summary>
public sealed class ParameterThatLinkedWithVariable : IEquatable<ParameterThatLinkedWithVariable>
{
	private readonly ParameterPath _parameterPath;

	public int ParameterUniqueId { get; }

	public string MinimumValue { get; }

	public string MaximumValue { get; }

	public string ContainerName => _parameterPath.ContainerName;

	public string ParameterName => _parameterPath.ParameterName;

	public ParameterPath ParameterPath => _parameterPath;

	/// <summary>
	/// Leaves MinimumValue and MaximumValue null; WithValidRange is the way to supply them.
	/// </summary>
	public ParameterThatLinkedWithVariable(ParameterPath parameterPath, int parameterUniqueId)
		: this(parameterPath, parameterUniqueId, null, null)
	{
	}

	private ParameterThatLinkedWithVariable(ParameterPath parameterPath, int parameterUniqueId, string minimumValue, string maximumValue)
	{
		// A null path throws here, so ContainerName, ParameterName and GetFullPath can rely on it.
		_parameterPath = parameterPath ?? throw new ArgumentNullException(nameof(parameterPath));
		ParameterUniqueId = parameterUniqueId;
		MinimumValue = minimumValue;
		MaximumValue = maximumValue;
	}

	public static ParameterThatLinkedWithVariable WithValidRange(ParameterPath parameterPath, int parameterUniqueId, string minimumValue, string maximumValue) =>
		new(parameterPath, parameterUniqueId, minimumValue, maximumValue);

	/// <summary>
	/// Uses the private constructor, so a stored range comes back as it was saved.
	/// </summary>
	public static ParameterThatLinkedWithVariable FromSnapshot(ParameterThatLinkedWithVariableSnapshot snapshot) =>
		new(ParameterPath.FromSnapshot(snapshot.ParameterPath), snapshot.ParameterUniqueId, snapshot.MinimumValue, snapshot.MaximumValue);

	public ParameterThatLinkedWithVariableSnapshot CreateSnapshot() =>
		new(ParameterUniqueId, _parameterPath.CreateSnapshot(), MinimumValue, MaximumValue);

	/// <summary>
	/// Keeps the id and the range and replaces only the name in the path.
	/// </summary>
	public ParameterThatLinkedWithVariable ChangeParameterName(string parameterName) =>
		new(_parameterPath.ChangeParameterName(parameterName), ParameterUniqueId, MinimumValue, MaximumValue);

	public string GetFullPath() => _parameterPath.GetFullPath();

	/// <summary>
	/// One parameter of one container, whatever its name is now.
	/// </summary>
	public bool Equals(ParameterThatLinkedWithVariable other) =>
		other != null
		&& ParameterUniqueId == other.ParameterUniqueId
		&& string.Equals(ContainerName, other.ContainerName, StringComparison.Ordinal);

	public override bool Equals(object obj) => Equals(obj as ParameterThatLinkedWithVariable);

	/// <summary>
	/// Built from the same two values as Equals, so equal objects share a hash; the catalog path
	/// and the name play no part.
	/// </summary>
	public override int GetHashCode() => ParameterUniqueId * 397 ^ (ContainerName?.GetHashCode() ?? 0);

	public override string ToString() => GetFullPath();
}

public sealed class ParameterThatLinkedWithVariableSnapshot
{
	public int ParameterUniqueId { get; }

	public ParameterPathSnapshot ParameterPath { get; }

	public string MinimumValue { get; }

	public string MaximumValue { get; }

	public ParameterThatLinkedWithVariableSnapshot(int parameterUniqueId, ParameterPathSnapshot parameterPath, string minimumValue, string maximumValue)
	{
		ParameterUniqueId = parameterUniqueId;
		ParameterPath = parameterPath;
		MinimumValue = minimumValue;
		MaximumValue = maximumValue;
	}
}
