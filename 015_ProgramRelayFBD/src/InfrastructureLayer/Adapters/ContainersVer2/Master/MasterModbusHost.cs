/*
 * Adapts the program to a separately loaded Modbus master module. The module sends commands
 * through Handle, which dispatches each one by its runtime type to a private handler and returns a
 * CommandResult. Handlers translate message data to domain types with the translator classes, call
 * the slave-device component or one of the injected services, and translate the results back.
 * Expected domain failures become specific result objects. Any other exception, including an
 * unknown command, is caught in Handle and returned as an ErrorResult rather than thrown. Message
 * display, event publishing and template conversion are forwarded to the presenter, the event
 * aggregator and the reformatting service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;
using CommandProcessor;
using DomainTemplates;
using Nevron.UI.WinForm.Docking;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;
using Nevron.UI.WinForm.Controls;
using Jalmenex.MessageBox;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Exceptions;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References.Master;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;
using ProgramRelayFBD.DomainLayer.VariableDescriptors.Specifications;
using ProgramRelayFBD.DomainLayer.VariableDescriptors.VariableReferences.Specifications;
using ProgramRelayFBD.Properties;
using ProgramRelayFbd.Messages;
using ProgramRelayFbd.Messages.CommandResults;
using ProgramRelayFbd.Messages.CommandResults.Master;
using ProgramRelayFbd.Messages.Commands;
using ProgramRelayFbd.Messages.Commands.Master;
using ProgramRelayFbd.Messages.Criteria;
using Jalmenex.General;
using DomainTemplates.Specifications;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Master;

/// <summary>
/// Implements several host interfaces at once, so one instance can serve the module as its command
/// processor, message display, device descriptor, event aggregator and template host.
/// </summary>
internal sealed class MasterModbusHost : ICommandProcessor, IModuleHost, IShowingMessage, IDeviceDescriptor, IEventAggregator, IDeviceTemplateHost
{
    private readonly DeviceDescription _deviceDescription;
    /// <summary>
    /// Serves both for dialogs and notifications and as the source of scheme documents; variable
    /// selection and descriptor lookup read the variable manager of its first document.
    /// </summary>
    private readonly FormPresenter _mainPresenter;
    private readonly ISelectVariableFromContainersService _selectVariableFromContainersService;
    /// <summary>
    /// Holds the slave devices and their variables. Additions, device updates and reads go through
    /// it, while removals and address changes of variables go through the dedicated services.
    /// </summary>
    private readonly IRemoteSlaveDevicesComponent _slaveDevicesComponent;
    private readonly IEventAggregator _eventAggregator;
    private readonly IUpdateRemoteVariableService _updateRemoteVariableService;
    private readonly IRemoveVariableService _removeVariableService;
    private readonly IRemoveSlaveDeviceService _removeSlaveDeviceService;
    private readonly IAddSlaveDeviceFromTemplateService _addSlaveDeviceFromTemplateService;
    private readonly IReformatDeviceTemplatesService _reformatDeviceTemplatesService;

    public MasterModbusHost(
        DeviceDescription deviceDescription,
        FormPresenter mainPresenter,
        ISelectVariableFromContainersService selectVariableFromContainersService,
        IRemoteSlaveDevicesComponent slaveDevicesComponent,
        IEventAggregator eventAggregator,
        IUpdateRemoteVariableService updateRemoteVariableService,
        IRemoveVariableService removeVariableService,
        IRemoveSlaveDeviceService removeSlaveDeviceService,
        IReformatDeviceTemplatesService reformatDeviceTemplatesService,
        IAddSlaveDeviceFromTemplateService addSlaveDeviceFromTemplateService)
    {
        // Only the device description is checked for null; the other dependencies are stored as
        // given, so a null one fails only when a member that uses it is called.
        _deviceDescription = deviceDescription ?? throw new ArgumentNullException(nameof(deviceDescription));
        _mainPresenter = mainPresenter;
        _selectVariableFromContainersService = selectVariableFromContainersService;
        _slaveDevicesComponent = slaveDevicesComponent;
        _eventAggregator = eventAggregator;
        _updateRemoteVariableService = updateRemoteVariableService;
        _removeVariableService = removeVariableService;
        _removeSlaveDeviceService = removeSlaveDeviceService;
        _reformatDeviceTemplatesService = reformatDeviceTemplatesService;
        _addSlaveDeviceFromTemplateService = addSlaveDeviceFromTemplateService;
    }

    /// <summary>
    /// <inheritdoc/>
    /// </summary>
    [SuppressMessage("Design", "CA1062:Validate arguments of public methods", Justification = "<null>")]
    public DialogResult ShowMessage(
        string text,
        MessageBoxButtons buttons,
        System.Drawing.Image image,
        IWin32Window owner = null,
        IHyperLinkProcessor hyperLinkProcessor = null,
        string footer = null)
    {
        // All arguments are passed through unchanged, and the presenter's DialogResult is returned
        // as is.
        return _mainPresenter.ShowMessage(text, buttons, image, owner, hyperLinkProcessor, footer);
    }

    /// <summary>
    /// <inheritdoc/>
    /// </summary>
    [SuppressMessage("Design", "CA1062:Validate arguments of public methods", Justification = "<null>")]
    public void ShowNotification(string title, string message, System.Drawing.Image image)
    {
        _mainPresenter.ShowNotification(title, message, image);
    }

    [SuppressMessage("Design", "CA1062:Validate arguments of public methods", Justification = "<null>")]
    public void ShowErrorMessageWithDetails(Exception exception, IWin32Window owner = null)
    {
        // Forwarded to the presenter's detailed error dialog; DisplayWarningCommand uses this path
        // for unhandled exceptions.
        _mainPresenter.ShowErrorMessageWithDetails(exception, owner);
    }

    /// <summary>
    /// Throws NotSupportedException on every call, so the description can't be obtained through
    /// this member.
    /// </summary>
    public DeviceDescription GetDeviceDescription()
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// Also throws NotSupportedException on every call; this host supplies no context commands.
    /// </summary>
    public NCommand[] GetContextCommands(TreeNodeEx ownerNode)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// Dispatches on the runtime type of the command, and the first matching arm wins. A null
    /// command also falls to the discard arm, so it ends as an UnhandledCommandException wrapped in
    /// an ErrorResult.
    /// </summary>
    public CommandResult Handle(Command command)
    {
        try
        {
            return command switch
            {
                GetSlaveDevicesCommand => HandleGetSlaveDevicesCommand(),
                UpdateSlaveDeviceCommand updateSlaveDeviceCommand => HandleUpdateSlaveDeviceCommand(
                    updateSlaveDeviceCommand),
                GetSlaveDeviceVariablesCommand getSlaveDeviceVariableCommand => HandleGetSlaveDeviceVariablesCommand(
                    getSlaveDeviceVariableCommand),
                GetVariableDescriptorCommand getVariableDescriptorCommand => HandleGetVariableDescriptorCommand(
                    getVariableDescriptorCommand),
                SelectVariableCommand selectVariableCommand => HandleSelectVariableCommand(selectVariableCommand),
                AddNewVariableToSlaveDeviceCommand addNewVariableToSlaveDeviceCommand =>
                    HandleAddNewVariableToSlaveDeviceCommand(addNewVariableToSlaveDeviceCommand),
                RemoveVariableFromSlaveDeviceCommand removeVariableFromSlaveDeviceCommand =>
                    HandleRemoveVariableFromSlaveDeviceCommand(removeVariableFromSlaveDeviceCommand),
                AddNewSlaveDeviceCommand addNewSlaveDeviceCommand => HandleAddNewSlaveDeviceCommand(
                    addNewSlaveDeviceCommand),
                AddNewSlaveDeviceFromTemplateCommand addNewSlaveDeviceFromTemplateCommand =>
                    HandleAddNewDeviceFromTemplateCommand(
                        addNewSlaveDeviceFromTemplateCommand),
                RemoveSlaveDeviceCommand removeSlaveDeviceCommand => HandleRemoveSlaveDeviceCommand(
                    removeSlaveDeviceCommand),
                DisplayWarningCommand displayWarningCommand => HandleDisplayWarningCommand(displayWarningCommand),
                GetProjectSettingsCommand getProjectSettingsCommand => HandleGetProjectSettingsCommand(
                    getProjectSettingsCommand),
                ChangeVariableTypeCommand changeVariableTypeCommand => HandleChangeVariableTypeCommand(
                    changeVariableTypeCommand),
                ChangeVariableRegisterCommand changeVariableRegisterCommand =>
                    HandleChangeVariableRegisterCommand(
                        changeVariableRegisterCommand),
                ChangeVariableRegisterCountCommand changeVariableRegisterCountCommand =>
                    HandleChangeVariableRegisterCountCommand(
                        changeVariableRegisterCountCommand),
                ChangeVariableBitCommand changeVariableBitCommand => HandleChangeVariableBitCommand(
                    changeVariableBitCommand),
                ChangeVariableFunctionCommand changeVariableBitCommand => HandleChangeVariableFunctionCommand(
                    changeVariableBitCommand),
                _ => throw new UnhandledCommandException(command),
            };
        }
        catch (Exception exception)
        {
            // Every failure that a handler does not turn into a specific result ends here, so
            // callers must inspect the result type rather than rely on exceptions.
            return new ErrorResult(exception);
        }
    }

    private CommandResult HandleGetProjectSettingsCommand(GetProjectSettingsCommand _)
    {
        // The stored description is converted anew on each request, so the result reflects that
        // object as it is at call time.
        var deviceDescription = DeviceDescriptionTranslator.ConvertTo(_deviceDescription);
        return new GetProjectSettingsResult(deviceDescription);
    }

    private CommandResult HandleDisplayWarningCommand(DisplayWarningCommand command)
    {
        // An unhandled exception gets the detailed error dialog. Otherwise only the innermost
        // message of command.Exception is shown, which requires Exception to be set in that case.
        if (command.UnhandledException != null)
        {
            ShowErrorMessageWithDetails(command.UnhandledException);
        }
        else
        {
            ShowMessage(
                command.Exception.GetBaseException().Message,
                MessageBoxButtons.OK,
                JalmenexSystemImages.Exclamation);
        }

        // The dialog's result is ignored; success is returned for either branch.
        return SuccessfulResult.Instance;
    }

    private CommandResult HandleRemoveSlaveDeviceCommand(RemoveSlaveDeviceCommand command)
    {
        try
        {
            _removeSlaveDeviceService.RemoveByUniqueId(command.DeviceUniqueId);
        }
        catch (VariableHasReferencesException)
        {
            // The result carries a fixed resource text here, not the exception's message as the
            // variable removal handler does.
            return new VariableHasReferencesResult(Resources.String579);
        }

        return SuccessfulResult.Instance;
    }

    private CommandResult HandleAddNewSlaveDeviceCommand(AddNewSlaveDeviceCommand command)
    {
        // The device is translated from message form before it is added; a failure in either step
        // reaches Handle as an ErrorResult.
        _slaveDevicesComponent.AddNewSlaveDevice(RemoteSlaveDeviceTranslator.FromLogicContext(command.NewSlaveDevice));
        return SuccessfulResult.Instance;
    }

    private CommandResult HandleAddNewVariableToSlaveDeviceCommand(AddNewVariableToSlaveDeviceCommand command)
    {
        try
        {
            _slaveDevicesComponent.AddNewVariable(
                VariableTranslator.FromLogicMessage(command.Variable),
                command.DeviceUniqueId);
        }
        catch (Exception exception) when (exception is AllRegistersAreBusyException or MasterRequestCountException)
        {
            // Only register exhaustion and the request-count limit become
            // VariableCanNotBeAddedResult with the exception's message; other failures reach
            // Handle as an ErrorResult.
            return new VariableCanNotBeAddedResult(exception.Message);
        }

        return SuccessfulResult.Instance;
    }

    private CommandResult HandleAddNewDeviceFromTemplateCommand(AddNewSlaveDeviceFromTemplateCommand command)
    {
        try
        {
            var slaveDevice = RemoteSlaveDeviceTranslator.FromLogicContext(command.NewSlaveDevice);
            // ToArray translates every template variable before Add is called, so a translation
            // failure stops the command before the service receives anything.
            var variables = command.Variables.Select(VariableTranslator.FromLogicMessage).ToArray();
            _addSlaveDeviceFromTemplateService.Add(new DeviceTemplateData(slaveDevice, variables));
        }
        catch (Exception exception) when (exception is AllRegistersAreBusyException or MasterRequestCountException)
        {
            // The same two limits as for adding one variable map to VariableCanNotBeAddedResult
            // here.
            return new VariableCanNotBeAddedResult(exception.Message);
        }

        return SuccessfulResult.Instance;
    }

    private CommandResult HandleRemoveVariableFromSlaveDeviceCommand(RemoveVariableFromSlaveDeviceCommand command)
    {
        try
        {
            _removeVariableService.RemoveByUniqueId(command.VariableUniqueId, command.DeviceUniqueId);
        }
        catch (VariableHasReferencesException exception)
        {
            // A variable that is still referenced elsewhere yields VariableHasReferencesResult
            // with the exception's message.
            return new VariableHasReferencesResult(exception.Message);
        }

        return SuccessfulResult.Instance;
    }

    private CommandResult HandleSelectVariableCommand(SelectVariableCommand command)
    {
        // Only the first scheme document is consulted. With no documents, currentVariable is null;
        // the service receives it as is, and the cancellation handling below depends on it.
        var currentVariable = _mainPresenter.GetSchemeDocuments().FirstOrDefault()?.ManagerInfoVariables
            .GetVariableDescriptor(command.CurrentVariableId);

        // A request without a VariableTypeCriteria throws, and Handle returns that as an
        // ErrorResult. A missing ReferenceTypeCriteria is tolerated here but makes
        // CreateSpecification throw.
        var variableTypeCriteria = command.Criteria.OfType<VariableTypeCriteria>().FirstOrDefault() ??
                                   throw new InvalidOperationException();

        var variableType = VariableTranslator.From(variableTypeCriteria.VariableType);
        var referenceTypeCriteria = command.Criteria.OfType<ReferenceTypeCriteria>().FirstOrDefault();

        // A variable may be offered only if its type casts to the requested type and it has no
        // external references, apart from one allowed exception per reference type. For VariableAsCommand,
        // the exception is variables already referenced as commands. For Poll, it is the current
        // variable itself. For PollParameter, it is variables referenced from poll parameters. A
        // missing reference type or an unknown one throws.
        ISpecification<BaseVariableInfo> CreateSpecification()
        {
            return referenceTypeCriteria?.ReferenceType switch
            {
                ReferenceType.VariableAsCommand => new AndSpecification<BaseVariableInfo>(
                    new ToVariableTypeCastSpecification(variableType),
                    new OrSpecification<BaseVariableInfo>(
                        new VariableWithReferenceOfTypeSpecification<VariableAsCommandReferenceFromVariable>(),
                        new NotSpecification<BaseVariableInfo>(new VariableWithAnyExternalReferences()))),
                ReferenceType.Poll => new AndSpecification<BaseVariableInfo>(
                    new ToVariableTypeCastSpecification(variableType),
                    new OrSpecification<BaseVariableInfo>(
                        new VariableUniqueIdSpecification(command.CurrentVariableId),
                        new NotSpecification<BaseVariableInfo>(new VariableWithAnyExternalReferences()))),
                ReferenceType.PollParameter => new AndSpecification<BaseVariableInfo>(
                    new ToVariableTypeCastSpecification(variableType),
                    new OrSpecification<BaseVariableInfo>(
                        new VariableWithReferenceFromPollParameterSpecification(),
                        new NotSpecification<BaseVariableInfo>(new VariableWithAnyExternalReferences()))),
                null => throw new InvalidOperationException(),
                _ => throw new NotSupportedException(),
            };
        }

        // The filter is built before the selection service is called, so a missing or unsupported
        // reference type fails before any selection starts.
        var specification = CreateSpecification();
        // Starts as the current variable so that the cancellation path below can fall back to it.
        var selectedVariable = currentVariable;
        try
        {
            selectedVariable = _selectVariableFromContainersService.SelectVariableFromSimpleContainer(
                variableType, currentVariable, specification);
        }
        catch (OperationCanceledException) when (selectedVariable != null)
        {
            // On cancellation the assignment above never ran, so selectedVariable still equals
            // currentVariable, and that variable is returned. With no current variable, the filter
            // fails and the cancellation reaches Handle as an ErrorResult.
            return new SelectVariableResult(VariableTranslator.To(selectedVariable));
        }

        // Normal path: the chosen variable is translated back to message form.
        return new SelectVariableResult(VariableTranslator.To(selectedVariable));
    }

    private CommandResult HandleGetSlaveDevicesCommand()
    {
        // Every device model is translated and materialized, so the result holds a fixed array
        // rather than a lazy query over the component.
        var devicesData = _slaveDevicesComponent
            .GetAllRemoteSlaveDeviceModels()
            .Select(RemoteSlaveDeviceTranslator.ToMessageData)
            .ToArray();
        return new GetSlaveDevicesResult(devicesData);
    }

    private CommandResult HandleUpdateSlaveDeviceCommand(UpdateSlaveDeviceCommand command)
    {
        // No device-level exceptions are mapped here, so any failure of translation or update
        // becomes an ErrorResult.
        _slaveDevicesComponent.UpdateSlaveDevice(RemoteSlaveDeviceTranslator.FromLogicContext(command.SlaveDevice));
        return SuccessfulResult.Instance;
    }

    private CommandResult HandleGetSlaveDeviceVariablesCommand(GetSlaveDeviceVariablesCommand command)
    {
        // Only the variables of the given device are read, translated to message form and
        // materialized into an array.
        var remoteVariablesOfDevice = _slaveDevicesComponent
            .GetAllRemoteVariables(command.DeviceUniqueId)
            .Select(VariableTranslator.ToLogicMessage)
            .ToArray();

        return new GetSlaveDeviceVariablesResult(remoteVariablesOfDevice);
    }

    private CommandResult HandleGetVariableDescriptorCommand(GetVariableDescriptorCommand command)
    {
        // Uses the same first-document lookup as variable selection.
        var variableDescriptor = _mainPresenter.GetSchemeDocuments().FirstOrDefault()?.ManagerInfoVariables
            .GetVariableDescriptor(command.VariableUniqueId);


        // A missing document or an unknown id throws InvalidOperationException, which Handle turns
        // into an ErrorResult instead of an empty result.
        return variableDescriptor != null
            ? new GetVariableDescriptorResult(VariableTranslator.To(variableDescriptor))
            : throw new InvalidOperationException();
    }

    [SuppressMessage("Style", "IDE0061:Использовать выражение тела для локальной функции", Justification = "<Ожидание>")]
    private CommandResult HandleChangeVariableTypeCommand(ChangeVariableTypeCommand command)
    {
        try
        {
            // The new type goes first, followed by the request's register, count, bit and
            // function, then the variable and device ids.
            _updateRemoteVariableService.UpdateType(
                VariableTranslator.From(command.Type),
                command.Register,
                command.RegisterCount,
                command.Bit,
                VariableTranslator.FromLogicMessage(command.Function),
                command.VariableGuid,
                command.DeviceGuid);
        }
        catch (VariableHasReferencesException exception)
        {
            // Type changes are the only updates here that map referenced variables to
            // VariableHasReferencesResult.
            return new VariableHasReferencesResult(exception.Message);
        }
        catch (VariableAddressesIntersectedException exception)
        {
            // Overlapping addresses return the message together with the ids of the variables that
            // overlap.
            return new VariableAddressesIntersectedResult(exception.Message, exception.IntersectedVariableGuids);
        }

        // Reads the variable back after the update, so the result reports the type and function as
        // stored rather than echoing the command's values.
        var remoteVariable = _slaveDevicesComponent.GetVariable(command.VariableGuid);

        return new ChangeVariableTypeResult(
            VariableTranslator.To(remoteVariable.VariableType),
            VariableTranslator.ToLogicMessage(remoteVariable.Function));
    }

    [SuppressMessage("Style", "IDE0061:Использовать выражение тела для локальной функции", Justification = "<Ожидание>")]
    private CommandResult HandleChangeVariableRegisterCommand(ChangeVariableRegisterCommand command)
    {
        try
        {
            // Each change handler passes the type first and the changed field second, then the
            // remaining address fields. The order differs from handler to handler, so it must
            // match the parameter order of the service method.
            _updateRemoteVariableService.UpdateRegister(
                VariableTranslator.From(command.ModbusRequest.VariableType),
                command.ModbusRequest.Register,
                command.ModbusRequest.RegisterCount,
                command.ModbusRequest.Bit,
                VariableTranslator.FromLogicMessage(command.ModbusRequest.Function),
                command.VariableUniqueId,
                command.DeviceUniqueId);
        }
        catch (VariableAddressesIntersectedException exception)
        {
            // Same overlap mapping as for type changes; on success only SuccessfulResult is
            // returned, with no refreshed values.
            return new VariableAddressesIntersectedResult(exception.Message, exception.IntersectedVariableGuids);
        }

        return SuccessfulResult.Instance;
    }

    [SuppressMessage("Style", "IDE0061:Использовать выражение тела для локальной функции", Justification = "<Ожидание>")]
    private CommandResult HandleChangeVariableRegisterCountCommand(ChangeVariableRegisterCountCommand command)
    {
        try
        {
            // The changed count comes second here, before the register.
            _updateRemoteVariableService.UpdateRegisterCount(
                VariableTranslator.From(command.ModbusRequest.VariableType),
                command.ModbusRequest.RegisterCount,
                command.ModbusRequest.Register,
                command.ModbusRequest.Bit,
                VariableTranslator.FromLogicMessage(command.ModbusRequest.Function),
                command.VariableUniqueId,
                command.DeviceUniqueId);
        }
        catch (VariableAddressesIntersectedException exception)
        {
            // Overlap after a count change is reported with the ids of the variables that clash.
            return new VariableAddressesIntersectedResult(exception.Message, exception.IntersectedVariableGuids);
        }

        return SuccessfulResult.Instance;
    }

    [SuppressMessage("Style", "IDE0061:Использовать выражение тела для локальной функции", Justification = "<Ожидание>")]
    private CommandResult HandleChangeVariableBitCommand(ChangeVariableBitCommand command)
    {
        try
        {
            // The changed bit comes second here, followed by register and count.
            _updateRemoteVariableService.UpdateBit(
                VariableTranslator.From(command.ModbusRequest.VariableType),
                command.ModbusRequest.Bit,
                command.ModbusRequest.Register,
                command.ModbusRequest.RegisterCount,
                VariableTranslator.FromLogicMessage(command.ModbusRequest.Function),
                command.VariableUniqueId,
                command.DeviceUniqueId);
        }
        catch (VariableAddressesIntersectedException exception)
        {
            // Overlap after a bit change is reported with the ids of the variables that clash.
            return new VariableAddressesIntersectedResult(exception.Message, exception.IntersectedVariableGuids);
        }

        return SuccessfulResult.Instance;
    }

    [SuppressMessage("Style", "IDE0061:Использовать выражение тела для локальной функции", Justification = "<Ожидание>")]
    private CommandResult HandleChangeVariableFunctionCommand(ChangeVariableFunctionCommand command)
    {
        try
        {
            // The changed function comes second here, and bit moves to the end of the address
            // fields.
            _updateRemoteVariableService.UpdateFunction(
                VariableTranslator.From(command.ModbusRequest.VariableType),
                VariableTranslator.FromLogicMessage(command.ModbusRequest.Function),
                command.ModbusRequest.Register,
                command.ModbusRequest.RegisterCount,
                command.ModbusRequest.Bit,
                command.VariableUniqueId,
                command.DeviceUniqueId);
        }
        catch (VariableAddressesIntersectedException exception)
        {
            // Overlap after a function change is reported with the ids of the variables that
            // clash.
            return new VariableAddressesIntersectedResult(exception.Message, exception.IntersectedVariableGuids);
        }

        return SuccessfulResult.Instance;
    }

    public void Publish(Event @event)
    {
        // Forwarded to the injected aggregator; this host keeps no handlers of its own.
        _eventAggregator.Publish(@event);
    }

    public IDisposable RegisterHandler(IEventHandler handler)
    {
        // The returned IDisposable comes straight from the inner aggregator.
        return _eventAggregator.RegisterHandler(handler);
    }

    public string GetInitialNetDeviceLocalDirectory()
    {
        // Taken from the current brand settings, not from the device description.
        return Brand.Current.LocalNetDevicesPath;
    }

    public Task<IEnumerable<string>> RunDeviceTemplateConverter(IEnumerable<string> fileNames)
    {
        // Returns the service's task without awaiting it, so its exceptions surface to whoever
        // awaits the task.
        return _reformatDeviceTemplatesService.ConvertFiles(fileNames);
    }
}
