/*
 * Describes one block input and cannot be changed after construction: its name, variable type,
 * visibility, an optional value name and, for array inputs, one or more index ranges. The type is
 * checked against an allowed set on every construction. Scalar inputs come from the internal
 * constructor with no ranges, and array inputs come from AsArray, which requires at least one
 * range. IsFloating is not serialized, so it reads false after deserialization.
 */
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.Factories.ElementBuilders;

/// <summary>
/// Описание входа.
/// </summary>
[Serializable]
public sealed class InputDescription
{
    private readonly string _name;
    private readonly bool _visibled;
    private readonly VariableType _inputType;
    private readonly string _nameInputValue;

    /// <summary>
    /// Признак, что тип входа "плавающий".
    /// </summary>
    [field: NonSerialized]
    public bool IsFloating { get; }

    internal string NameInputValuePrimitive => _nameInputValue;

    internal VariableType InputType => _inputType;

    internal bool Visibled => _visibled;

    internal string Name => _name;

    public IReadOnlyList<ArrayRange> ArrayRanges { get; }

    /// <summary>
    /// Both construction routes end here, so the type check runs for every instance. The ranges are
    /// copied into a new list, so later changes to the caller's sequence do not show.
    /// </summary>
    private InputDescription(
        string name,
        VariableType inputType,
        IEnumerable<ArrayRange> arrayRanges,
        bool visibled = true,
        string nameInputValue = null,
        bool isFloating = false
        )
    {
        EnforceVariableTypeInvariants(inputType);
        IsFloating = isFloating;
        _name = name;
        _visibled = visibled;
        _inputType = inputType;
        _nameInputValue = nameInputValue;
        ArrayRanges = arrayRanges.ToList();
    }

    internal InputDescription(
        string name,
        VariableType inputType,
        bool visibled = true,
        string nameInputValue = null,
        bool isFloating = false)
        : this(name, inputType, Array.Empty<ArrayRange>(), visibled, nameInputValue, isFloating)
    {
    }

    public static InputDescription AsArray(
        string name,
        VariableType type,
        IEnumerable<ArrayRange> arrayRanges,
        bool visibled = true,
        string nameInputValue = null,
        bool isFloating = false)
    {
        // The ranges are enumerated once, so the emptiness test and the stored copy see the same
        // items. An empty sequence throws ArgumentOutOfRangeException.
        var arrayRangesArray = arrayRanges.ToArray();
        if (arrayRangesArray.Length == 0)
        {
            throw new ArgumentOutOfRangeException(nameof(arrayRanges));
        }

        return new InputDescription(name, type, arrayRangesArray, visibled, nameInputValue, isFloating);
    }

    private static void EnforceVariableTypeInvariants(VariableType inputType)
    {
        // Eight VariableType values are accepted. Any other value, including one cast from an
        // undefined number, throws ArgumentException.
        if (inputType != VariableType.Analog
            && inputType != VariableType.Discrete
            && inputType != VariableType.RealTime
            && inputType != VariableType.Text
            && inputType != VariableType.Reserved
            && inputType != VariableType.Unspecified
            && inputType != VariableType.UInt
            && inputType != VariableType.Any)
        {
            throw new ArgumentException(nameof(inputType));
        }
    }
}
