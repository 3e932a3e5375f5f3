using System;
using System.Collections.Generic;

namespace StParser.Types
{
  /// <summary>
  /// Represents a general IEC 61131-3 type
  /// </summary>
  public class StType : IStType
  {
    /// <summary>
    /// Stays -1 for any type not given a size here, so SizeOf returns -1 for types made by Create
    /// or by the public constructor.
    /// </summary>
    private int _size = -1;

    /// <summary>
    /// Creates a new general type using the specified name and an optional base type.
    /// </summary>
    /// <param name="name"></param>
    /// <param name="baseType"></param>
    public StType(string name, StType baseType = null) {
      Name = name;
      BaseType = baseType;
    }

    /// <summary>
    /// Undefined default type
    /// </summary>
    public static StType Undefined { get; } = new StType("undefined");

    /// <summary>
    /// Any number type used by the ANY_NUM generic type
    /// </summary>
    public static StType AnyNumber { get; } = new StType("anyNumber");

    /// <summary>
    /// 32 bit unsigned integer type
    /// </summary>
    public static StType Int { get; } = new StType("udint", AnyNumber) { _size = 4 };

    /// <summary>
    /// Floating-point 32 bit type
    /// </summary>
    public static StType Real { get; } = new StType("real", AnyNumber) { _size = 4 };

    /// <summary>
    /// Boolean type
    /// </summary>
    public static StType Bool { get; } = new StType("bool") { _size = 4 };

    /// <summary>
    /// Time span type
    /// </summary>
    public static StType Time { get; } = new StType("time") { _size = 4 };

    /// <summary>
    /// Time point since 1.1.2000-00:00:00 type
    /// </summary>
    public static StType DateTimeSince2000 { get; } = new StType("date_and_time") { _size = 4 };

    /// <summary>
    /// Time point since 1.1.2000-00:00:00 type
    /// </summary>
    public static StType DateTime2000 { get; } = new StType("dt", DateTimeSince2000) { _size = 4 };

    /// <summary>
    /// Must stay after the static properties it reads. Placed earlier, they would still be null
    /// when this runs, and reading Name would throw. The "dt" key maps to the DateTimeSince2000
    /// instance.
    /// </summary>
    private static readonly Dictionary<string, StType> _types = new()
    {
      { Int.Name, Int},
      { Real.Name, Real },
      { Bool.Name, Bool },
      { Time.Name, Time },
      { DateTimeSince2000.Name, DateTimeSince2000 },
      { DateTime2000.Name, DateTimeSince2000 }
    };
    /// <summary>
    /// The name of this type
    /// </summary>
    public virtual string Name { get; }
    /// <summary>
    /// The base type of this type
    /// </summary>
    public StType BaseType { get; }

    /// <summary>
    /// Tries to get one of the standard primitive types identified by their name
    /// </summary>
    /// <param name="typeName"></param>
    /// <returns></returns>
    public static StType TryGetDefaultTypes(string typeName) {
      // A null name throws here. Any name not in the table yields the shared Undefined instance
      // rather than null.
      var key = typeName.ToLower();
      return !_types.ContainsKey(key) ? Undefined : _types[key];
    }
    /// <summary>
    /// Gets one of the standard primitive types identified by its name,
    /// otherwise a new type with the specified name is returned.
    /// </summary>
    /// <param name="typeName"></param>
    /// <returns></returns>
    public static StType Create(string typeName) {
      // Unknown names keep their original casing, and equality compares names exactly, so
      // Create("Foo") does not equal Create("foo").
      return _types.TryGetValue(typeName.ToLowerInvariant(), out var result) ? result : new StType(typeName);
    }

    /// <summary>
    /// Checks whether the specified type's name is one of the standard primitive types
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public static bool IsDefaultType(StType type) {
      // Only the name is checked, so any type named "real" or "dt" counts as a default type
      // whatever its base type.
      return _types.ContainsKey(type.Name.ToLowerInvariant());
    }

    /// <summary>
    /// Returns the size of a type in bytes
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public static int SizeOf(StType type) {
      // Arrays multiply element count by element size; for example, 10 elements of real give 10 *
      // 4 = 40. All other types return their stored size.
      return type switch
      {
        ArrayType arrayType => arrayType.GetLength() * SizeOf(arrayType.ElementType),
        null => throw new ArgumentNullException(nameof(type)),
        _ => type._size
      };
    }

    /// <summary>
    /// Checks if the other type is the same as or a base type of the self type
    /// </summary>
    /// <param name="other"></param>
    /// <returns></returns>
    public virtual bool AreEquivalent(StType other) {
      // Not symmetric: Int.AreEquivalent(AnyNumber) is true, but AnyNumber.AreEquivalent(Int) is
      // false. A null other throws.
      return this == other || other.IsBaseTypeOf(this);
    }

    /// <summary>
    /// Checks if the current type is the same as or a base type of <paramref name="other"/>
    /// </summary>
    /// <param name="other"></param>
    /// <returns></returns>
    public bool IsBaseTypeOf(StType other) {
      // The walk starts at other itself, so every type counts as a base type of itself.
      return this == other.BaseType || isSelfOrAncestor(other);

      // Types are matched by name, so a separately created type with the same name also counts as
      // an ancestor.
      bool isSelfOrAncestor(StType current) => current != null && (current == this || isSelfOrAncestor(current.BaseType));
    }

    /// <summary>
    /// Returns the names of this types
    /// </summary>
    /// <returns></returns>
    public override string ToString() {
      return Name ?? "";
    }

    /// <summary>
    /// Returns true if the name of two types matches
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    public override bool Equals(object obj) {
      // The base type plays no part, so two types with the same name are equal even if their base
      // types differ.
      return obj is StType s && Name == s.Name;
    }

    /// <summary>
    /// Gets the hash code for the type based on its name
    /// </summary>
    /// <returns></returns>
    public override int GetHashCode() {
      var hashCode = 1689653510;
      hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Name);
      return hashCode;
    }

    /// <summary>
    /// Checks for <see cref="StType"></see> objects if they have the same names
    /// </summary>
    /// <param name="left"></param>
    /// <param name="right"></param>
    /// <returns></returns>
    public static bool operator ==(StType left, StType right) {
      // The default comparer treats two nulls as equal and one null as unequal, and otherwise
      // calls Equals. Using == on StType here would call this operator again without end.
      return EqualityComparer<StType>.Default.Equals(left, right);
    }

    /// <summary>
    /// Checks for <see cref="StType"></see> objects if they have different names
    /// </summary>
    /// <param name="left"></param>
    /// <param name="right"></param>
    /// <returns></returns>
    public static bool operator !=(StType left, StType right) {
      return !(left == right);
    }
  }
}
