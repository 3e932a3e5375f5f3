/*
 * Creates scalar value presenters from a variable type, a preferred string value and a parent
 * element. Array presenters come from a pin shape, raw bytes, an array type, a stack layout and a
 * command buffer size.
 */
using Jalmenex.Compiling.OnlineDebugging;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.OnlineDebugging;

namespace ProgramRelayFBD.ApplicationLayer.OnlineDebugging;

public interface IFbValuePresenterFactory
{
    IFbValuePresenter CreatePresenter(VariableType variableType, string preferredValue, Element parentElement);

    IFbArrayValuePresenter CreateArrayPresenter(IOnlineDebugArrayPinShape arrayPinShape, byte[] preferredValues, string elementName,
        ArrayType arrayType, ArrayStackLayout layout, int commandsBufferAvailableSize, bool areAllValuesFixedEnabled);
}
