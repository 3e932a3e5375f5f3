/*
 * Pairs a base element snapshot with the logic block's FB type and a pin default value stored as
 * object, so value types arrive boxed.
 */
using ProgramRelayFBD.Models;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Functions;

public sealed class ElementLogicSnapshot
{
    public ElementSnapshot ElementSnapshot { get; }

    public object PinDefaultValue { get; }
    public FB FbType { get; }

    public ElementLogicSnapshot(ElementSnapshot elementSnapshot, object pinDefaultValue, FB fbType)
    {
        ElementSnapshot = elementSnapshot;
        PinDefaultValue = pinDefaultValue;
        FbType = fbType;
    }
}
