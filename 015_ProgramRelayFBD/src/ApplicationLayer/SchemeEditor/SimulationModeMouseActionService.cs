/*
 * Handles mouse clicks on scheme elements during simulation. InitializeElement sets a hand cursor
 * on elements that have a click handler and registers this service on each element. A left click
 * on an input, or on a non-virtual variable or net-reading element of the exact base type, asks
 * IChangeSimulationVariableValueService for a new value. The chosen value is queued as a commit
 * command that the view's DrawingSimulationService runs before the next compile, and the element's
 * on/off look is switched to match. Variable and net-reading clicks also queue an after-compile
 * reset to the default state. The document's modified flag is kept unchanged across these visual
 * updates.
 */
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Jalmenex.ExternalInterfaces;
using Jalmenex.General;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.Commands;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using ProgramRelayFBD.DomainLayer.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor;

public sealed class SimulationModeMouseActionService : BaseMouseActionService, IElementMouseActionService
{
    /// <summary>
    /// Supplies the value-editing steps for scalar and array variables; Boolean and Bit scalars are
    /// toggled here without calling it.
    /// </summary>
    private readonly IChangeSimulationVariableValueService _changeVariableValueService;
    public SimulationModeMouseActionService(IChangeSimulationVariableValueService changeVariableValueService)
    {
        _changeVariableValueService = changeVariableValueService;
    }
    public void InitializeElement(Element element)
    {
        var style = CloneElementStyle(element.Style);

        // Uses the same GetHandler test as clicks, so the hand cursor appears exactly on the
        // elements that react to a left click.
        style.InteractivityStyle.Cursor.Type = GetHandler(element) is null ? Nevron.GraphicsCore.CursorType.Arrow : Nevron.GraphicsCore.CursorType.Hand;

        element.Style = style;
        element.MouseActionService = this;
    }
    /// <summary>
    /// Double clicks do nothing in simulation mode.
    /// </summary>
    public void HandleDoubleClick(Element element, INView drawingView)
    {
    }

    public void HandleMouseDown(NMouseEventArgs args)
    {
        if (args.Button != MouseButtons.Left)
        {
            return;
        }
        // The hit node may be a child primitive, so the nearest Element among it and its parents
        // is used. Clicks outside every element are ignored.
        if (args.HitNode.GetSelfAndParentNodes().OfType<Element>().FirstOrDefault() is not Element element)
        {
            return;
        }
        if (args.View is not NDrawingView drawingView)
        {
            // Handlers need a drawing view to find the simulation service, so any other view type
            // throws.
            throw new InvalidOperationException();
        }
        GetHandler(element)?.Invoke(element, drawingView);
    }

    /// <summary>
    /// Arms are tested in order. Any BaseElementInput gets the input handler. Subclasses of
    /// ElementVariable or ElementNetReading get none. The exact types get the variable handler only
    /// if they expose descriptors whose single entry is not virtual. For example, a plain
    /// ElementVariable bound to a virtual variable gets null and keeps the arrow cursor. Single
    /// throws if there is not exactly one descriptor.
    /// </summary>
    private Action<Element, NDrawingView>? GetHandler(Element element)
        => element switch
        {
            BaseElementInput => OnElementInputMouseDown,
            ElementVariable when element.GetType().IsSubclassOf(typeof(ElementVariable)) => null,
            ElementNetReading when element.GetType().IsSubclassOf(typeof(ElementNetReading)) => null,
            ElementVariable or ElementNetReading when element is not IVariableDescriptorContainer variableDescriptorContainer || variableDescriptorContainer.GetVariableDescriptors().Cast<BaseVariableInfo>().Single().IsVirtual => null,
            ElementVariable or ElementNetReading => OnElementVariableMouseDown,
            _ => null,
        };

    private void OnElementVariableMouseDown(Element element, NDrawingView drawingView)
    {
        var simulatorService = drawingView.GetServiceOfType(typeof(DrawingSimulationService)) as DrawingSimulationService
            ?? throw new InvalidOperationException();
        OnElementMouseDown(element, simulatorService);
        // Only variable and net-reading clicks queue this after-compile reset to the element's
        // default state; input clicks leave the on/off look set by the click.
        simulatorService.AddAfterCompileCommand(new ActionCommand<ProgramCode>(_ => element.SetDefaultState()));
    }

    private void OnElementInputMouseDown(Element element, NDrawingView drawingView)
    {
        var simulatorService = drawingView.GetServiceOfType(typeof(DrawingSimulationService)) as DrawingSimulationService
            ?? throw new InvalidOperationException();
        OnElementMouseDown(element, simulatorService);
    }

    private void OnElementMouseDown(Element element, DrawingSimulationService simulatorService)
    {
        // The cast and Single assume the element carries exactly one variable descriptor;
        // otherwise this line throws.
        var variableDescriptor = (element as IVariableDescriptorContainer).GetVariableDescriptors().Single();
        var variable = (BaseVariable)simulatorService.GetVariable(variableDescriptor)!;
        var variableType = variableDescriptor.TypeVariable;
        var variableValueSimulator = variable.ValueSimulator;

        // The array path is taken only when the simulator value is a VariableValueAsArray and the
        // descriptor is an IArrayVariableInfo. Everything else is handled as a scalar whose
        // simulator value is converted to bytes and back into an object of the variable type. The
        // && means the finish step runs only when the change step returned true.
        bool result = variableValueSimulator switch
        {
            VariableValueAsArray arrayValue when variableDescriptor is IArrayVariableInfo arrayVariableInfo
                => ChangeArrayVariableValue
                (
                    arrayVariableInfo.ArrayType,
                    variableDescriptor.NameVariable,
                    [.. arrayValue.Value],
                    out var newArrayValues
                ) && OnChangeArrayVariableValueFinished(newArrayValues, arrayVariableInfo),
            _ => ChangeVariableValue
                (
                    variableType,
                    VariableValueConverter.Instance.ConvertTo
                    (
                        VariableValueConverter.Instance.ConvertFrom(variable.ValueSimulator, variableType),
                        variableType
                    ),
                    out var newValue
                ) && OnChangeVariableValueFinished(newValue),
        };

        // A declined change queues nothing and leaves the element untouched.
        if (!result)
        {
            return;
        }
        // FreezeState and BringToFront may change IsModified, so the saved flag is written back.
        // This keeps simulation clicks from leaving the document marked as changed.
        var modified = element.Document.IsModified;
        element.FreezeState();
        element.BringToFront();
        element.Document.IsModified = modified;
        return;

        bool OnChangeVariableValueFinished(object value)
        {
            var valueBytes = VariableValueConverter.Instance
                .ConvertFrom(value, variableType);

            // The value bytes are cut to Architecture.SizeOf of the template's value type, then
            // ComplementBytes(4) forms the command payload.
            var commandValueBytes = AlignValueByVariableType(valueBytes, variable.Template.ValueType)
                .ComplementBytes(4)
                .ToArray();

            var command = new SchemeVariableValueCommitCommand(commandValueBytes, variableDescriptor, element);

            simulatorService.AddBeforeCompileCommand(command);
            // An all-zero payload switches the element off; a payload with any non-zero byte
            // switches it on.
            TurnOn(commandValueBytes.Any(item => item != 0x00));
            return true;
        }

        bool OnChangeArrayVariableValueFinished(object?[] newArrayValues, IArrayVariableInfo arrayVariableInfo)
        {
            var command = new SchemeArrayVariableValueCommitCommand(newArrayValues, variableDescriptor, element);

            simulatorService.AddBeforeCompileCommand(command);
            // The array counts as on if at least one element value converts to bytes with a
            // non-zero byte.
            TurnOn(newArrayValues.Any(IsOn));
            return true;

            bool IsOn(object elementValue)
            {
                var elementValueBytes = VariableValueConverter.Instance
                    .ConvertFrom(elementValue, arrayVariableInfo!.ArrayType.ElementType);

                return elementValueBytes.Any(item => item != 0x00);
            }
        }

        void TurnOn(bool shouldTurnOn)
        {
            if (shouldTurnOn)
                element.SetTurnOnState();
            else
                element.SetTurnOffState();
        }
    }
    private bool ChangeVariableValue(VariableType variableType, object value, out object result)
    {
        switch (variableType)
        {
            case VariableType.Boolean:
            case VariableType.Bit:
                // Toggles without asking: a non-zero current value becomes 0 and zero becomes 1,
                // so this case always returns true.
                result = Convert.ToUInt32(value) != 0u ? 0u : 1u;
                return true;
            case VariableType.Float:
                return _changeVariableValueService.ChangeFloatVariableValue(value, out result);
            case VariableType.Uint:
                return _changeVariableValueService.ChangeUintVariableValue(value, out result);
            default:
                throw new NotSupportedException();
        }
    }

    private bool ChangeArrayVariableValue(ArrayType arrayType, string arrayName, object[] oldElementValues, out object[] result)
    {
        // Builds one label per index combination in the order GetAllIndexCombinations yields them;
        // for example, name A with combination (0, 1) gives "A[0, 1]".
        var valueNames = arrayType
            .GetAllIndexCombinations()
            .Select(combination => arrayName + "[" + string.Join(", ", combination) + "]")
            .ToArray();
        // Dispatches on the array's element type; any type other than Boolean, Bit, Float or Uint
        // throws NotSupportedException.
        return arrayType.ElementType switch
        {
            VariableType.Boolean or VariableType.Bit => _changeVariableValueService.ChangeBooleanArrayValue(oldElementValues, valueNames, out result),
            VariableType.Float => _changeVariableValueService.ChangeFloatArrayValue(oldElementValues, valueNames, out result),
            VariableType.Uint => _changeVariableValueService.ChangeUintArrayValue(oldElementValues, valueNames, out result),
            _ => throw new NotSupportedException(),
        };
    }

    /// <summary>
    /// Keeps at most SizeOf(variableType) leading bytes; a shorter input is returned whole.
    /// </summary>
    private static byte[] AlignValueByVariableType(IEnumerable<byte> value, VariableType variableType)
    {
        return [.. value.Take(Architecture.SizeOf(variableType))];
    }
}
