/*
 * Edits the stored Modbus request settings of one remote variable, found by variable id and device
 * id. Every public method throws InvalidOperationException when no model is found. Name, comment,
 * period, change flag and command variable are simple assignments. Register, bit, count and
 * function edits all go through UpdateRelatedRequestParameters. That path and UpdateType take a
 * snapshot of the old settings, apply the new ones and validate them with the injected RS-485
 * validator. They then scan every variable of the same device for address conflicts; on a conflict
 * they restore the snapshot and throw VariableAddressesIntersectedException carrying the
 * conflicting ids.
 */
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ExternalInterfaces.Validators;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References.Master;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master;

internal sealed class UpdateRemoteVariableService : IUpdateRemoteVariableService
{
    private readonly IRemoteVariableModelRepository _variableModelRepository;
    private readonly IVariableManager _variableManager;
    private readonly Jalmenex.ExternalInterfaces.Validators.BaseValidator<Jalmenex.ExternalInterfaces.Interfaces.IRs485VariableInfo> _variableValidator;
    private readonly IAdapterToMasterContext _adapterToMasterContext;

    public UpdateRemoteVariableService(
        IRemoteVariableModelRepository variableModelRepository,
        IVariableManager variableManager,
        Jalmenex.ExternalInterfaces.Validators.BaseValidator<Jalmenex.ExternalInterfaces.Interfaces.IRs485VariableInfo> variableValidator,
        IAdapterToMasterContext outputAdapter)
    {
        _variableModelRepository = variableModelRepository ?? throw new ArgumentNullException(nameof(variableModelRepository));
        _variableManager = variableManager ?? throw new ArgumentNullException(nameof(variableManager));
        _variableValidator = variableValidator ?? throw new ArgumentNullException(nameof(variableValidator));
        _adapterToMasterContext = outputAdapter;
    }

    public void UpdateType(VariableType variableType, uint register, int registerCount, uint bit, RemoteVariableData.ModbusFunction function, Guid variableUniqueId, Guid deviceUniqueId)
    {
        var modelToUpdate = _variableModelRepository.Load(variableUniqueId, deviceUniqueId)
                            ?? throw new InvalidOperationException();

        // A matching type returns at once, even if the register or function arguments differ.
        if (modelToUpdate.Type == variableType)
        {
            return;
        }

        var descriptor = _variableManager.GetVariableDescriptor(modelToUpdate.VariableId) as RemoteNetworkVariableInfo
                         ?? throw new InvalidOperationException();

        // A type change is refused only when document references exist and the descriptor reports
        // that the new type cannot be used with them.
        if (descriptor.GetReferences().OfType<VariableReferenceFromDocument>().Any() && !descriptor.CanChangeVariableType(variableType))
        {
            throw new DomainLayer.ContainersVer2.Exceptions.VariableHasReferencesException(Jalmenex.ExternalInterfaces.Properties.Resources.ShouldRemoveAllReferences);
        }

        // A snapshot of every request setting, so that a conflict found later can restore the
        // model.
        var lastType = modelToUpdate.Type;
        var lastRegister = modelToUpdate.Register;
        var lastRegisterCount = modelToUpdate.RegisterCount;
        var lastBit = modelToUpdate.Bit;
        var lastReadFunction = modelToUpdate.ReadFunction;
        var lastWriteFunction = modelToUpdate.WriteFunction;

        // The type is written to the descriptor, while register, count, bit and functions are
        // written to the model.
        descriptor.TypeVariable = variableType;
        modelToUpdate.Register = register;
        modelToUpdate.RegisterCount = registerCount;
        modelToUpdate.Bit = bit;
        modelToUpdate.ReadFunction = RemoteVariableData.GetRs485ReadFunction(function);
        // Unlike UpdateRelatedRequestParameters, an invalid requested function is not an error
        // here. It is replaced by the preferred function for the model's Type.
        if (!ValidateReadFunction(modelToUpdate.ReadFunction, modelToUpdate))
        {
            modelToUpdate.ReadFunction = GetPreferReadFunction(modelToUpdate.Type);
        }

        modelToUpdate.WriteFunction = RemoteVariableData.GetRs485WriteFunction(function);
        if (!ValidateWriteFunction(modelToUpdate.WriteFunction, modelToUpdate))
        {
            // The preferred write function also depends on the register count, as shown in
            // GetPreferWriteFunction.
            modelToUpdate.WriteFunction = GetPreferWriteFunction(modelToUpdate.Type, modelToUpdate.RegisterCount);
        }

        // The address scan runs only after every new setting is in place.
        if (!CheckVariablesAddress(deviceUniqueId, out var intersectedVariables))
        {
            modelToUpdate.Type = lastType;
            modelToUpdate.Register = lastRegister;
            modelToUpdate.RegisterCount = lastRegisterCount;
            modelToUpdate.Bit = lastBit;
            modelToUpdate.ReadFunction = lastReadFunction;
            modelToUpdate.WriteFunction = lastWriteFunction;
            // The result is materialised once, so the message and the id array read the same list
            // instead of re-running the lazy projection.
            intersectedVariables = intersectedVariables.ToList();
            throw new DomainLayer.ContainersVer2.Exceptions.VariableAddressesIntersectedException(GenerateErrorMessage(modelToUpdate, intersectedVariables), intersectedVariables.Select(rvd => rvd.VariableUniqueId).ToArray());
        }
    }

    /// <summary>
    /// UpdateRegister, UpdateFunction, UpdateBit and UpdateRegisterCount differ only in parameter
    /// order. Each passes the full set of request values on, because changing one of them can
    /// invalidate the others.
    /// </summary>
    public void UpdateRegister(VariableType variableType, uint register, int registerCount, uint bit, RemoteVariableData.ModbusFunction function, Guid variableUniqueId, Guid deviceUniqueId)
    {
        var modelToUpdate = _variableModelRepository.Load(variableUniqueId, deviceUniqueId)
                            ?? throw new InvalidOperationException();

        UpdateRelatedRequestParameters(variableType, register, registerCount, bit, function, modelToUpdate, deviceUniqueId);
    }

    public void UpdateFunction(VariableType variableType, RemoteVariableData.ModbusFunction function, uint register, int registerCount, uint bit, Guid variableUniqueId, Guid deviceUniqueId)
    {
        var modelToUpdate = _variableModelRepository.Load(variableUniqueId, deviceUniqueId)
                            ?? throw new InvalidOperationException();

        UpdateRelatedRequestParameters(variableType, register, registerCount, bit, function, modelToUpdate, deviceUniqueId);
    }

    public void UpdateBit(VariableType variableType, uint bit, uint register, int registerCount, RemoteVariableData.ModbusFunction function, Guid variableUniqueId, Guid deviceUniqueId)
    {
        var modelToUpdate = _variableModelRepository.Load(variableUniqueId, deviceUniqueId)
                            ?? throw new InvalidOperationException();

        UpdateRelatedRequestParameters(variableType, register, registerCount, bit, function, modelToUpdate, deviceUniqueId);
    }

    public void UpdateName(string name, Guid variableUniqueId, Guid deviceUniqueId)
    {
        var modelToUpdate = _variableModelRepository.Load(variableUniqueId, deviceUniqueId)
                            ?? throw new InvalidOperationException();

        // Names that are equal under a current-culture comparison leave the model untouched.
        if (string.Equals(modelToUpdate.Name, name, StringComparison.CurrentCulture))
        {
            return;
        }

        modelToUpdate.Name = name;
    }

    public void UpdateComment(string comment, Guid variableUniqueId, Guid deviceUniqueId)
    {
        var modelToUpdate = _variableModelRepository.Load(variableUniqueId, deviceUniqueId)
                            ?? throw new InvalidOperationException();

        modelToUpdate.Comment = comment;
    }

    public void UpdatePeriod(int period, Guid variableUniqueId, Guid deviceUniqueId)
    {
        var modelToUpdate = _variableModelRepository.Load(variableUniqueId, deviceUniqueId)
                            ?? throw new InvalidOperationException();

        modelToUpdate.Period = period;
    }

    public void UpdateByChanging(bool byChanging, Guid variableUniqueId, Guid deviceUniqueId)
    {
        var modelToUpdate = _variableModelRepository.Load(variableUniqueId, deviceUniqueId)
                            ?? throw new InvalidOperationException();

        modelToUpdate.ByChanging = byChanging;
    }

    public void UpdateRegisterCount(VariableType variableType, int registerCount, uint register, uint bit, RemoteVariableData.ModbusFunction function, Guid variableUniqueId, Guid deviceUniqueId)
    {
        var modelToUpdate = _variableModelRepository.Load(variableUniqueId, deviceUniqueId)
                            ?? throw new InvalidOperationException();

        UpdateRelatedRequestParameters(variableType, register, registerCount, bit, function, modelToUpdate, deviceUniqueId);
    }

    /// <summary>
    /// Guid.Empty on either side means no command variable. For example, old X with new Empty only
    /// removes the reference from X, and old Empty with new Y only adds a write reference to Y.
    /// </summary>
    public void UpdateVariableAsCommand(Guid oldValue, Guid newValue, Guid variableUniqueId, Guid deviceUniqueId)
    {
        var modelToUpdate = _variableModelRepository.Load(variableUniqueId, deviceUniqueId)
                            ?? throw new InvalidOperationException();

        // The model takes newValue before the descriptor lookups, so a missing descriptor throws
        // after the model has already changed.
        modelToUpdate.VariableAsCommand = newValue;

        if (oldValue != Guid.Empty)
        {
            var oldVariableAsCommand = _variableManager.GetVariableDescriptor(oldValue) ?? throw new InvalidOperationException();
            oldVariableAsCommand.RemoveExternalReference(new VariableAsCommandTarget(modelToUpdate));
        }

        if (newValue != Guid.Empty)
        {
            var newVariableAsCommand = _variableManager.GetVariableDescriptor(newValue) ?? throw new InvalidOperationException();
            var reference = new VariableAsCommandReferenceFromVariable(new VariableAsCommandTarget(modelToUpdate), newValue, ReferenceAction.Write);
            newVariableAsCommand.AddVariableReference(reference);
        }
    }

    /// <summary>
    /// Both validators use the shared RS-485 validator and choose the parameter to check through
    /// the Rs485Request kind.
    /// </summary>
    private bool ValidateReadFunction(Rs485ReadFunction function, RemoteVariableModel model)
    {
        return _variableValidator.IsValid(function, model, new Rs485Request(Rs485ValidatingParameter.ReadFunction));
    }

    private bool ValidateWriteFunction(Rs485WriteFunction writeFunction, RemoteVariableModel model)
    {
        return _variableValidator.IsValid(writeFunction, model, new Rs485Request(Rs485ValidatingParameter.WriteFunction));
    }

    /// <summary>
    /// Discrete gives the discrete-input read, and Dword and Float give holding-register function
    /// 03. Any other type throws NotSupportedException.
    /// </summary>
    private static Rs485ReadFunction GetPreferReadFunction(VariableType variableType)
    {
        switch (variableType)
        {
            case VariableType.Discrete:
                return Rs485ReadFunction.FunctionReadDiscreteInput;

            case VariableType.Dword:
            case VariableType.Float:
                return Rs485ReadFunction.Function03ReadHoldingRegister;

            default:
                throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Discrete gives a single coil write. A Dword with 1 register gives a single holding write,
    /// and with 2 registers a multiple holding write. A Dword with 3 registers matches no case and
    /// throws NotSupportedException.
    /// </summary>
    private static Rs485WriteFunction GetPreferWriteFunction(VariableType variableType, int registerCount)
    {
        switch (variableType)
        {
            case VariableType.Discrete:
                return Rs485WriteFunction.FunctionWriteSingleCoil;

            case VariableType.Dword when registerCount == 1:
                return Rs485WriteFunction.FunctionWriteSingleHolding;

            case VariableType.Dword when registerCount == 2:
            case VariableType.Float:
                return Rs485WriteFunction.FunctionWriteMultipleHolding;

            default:
                throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Returns true when no variable of the device fails either the register validation or the Rd
    /// validation. Failing variables come back through the out parameter as a lazy projection to
    /// RemoteVariableData. For example, if two of five variables fail, the list holds two entries
    /// and false is returned.
    /// </summary>
    private bool CheckVariablesAddress(Guid deviceUniqueId, out IEnumerable<RemoteVariableData> intersectedVariables)
    {
        var request = new Rs485Request(Rs485ValidatingParameter.Register);
        var rdRequest = new Rs485Request(Rs485ValidatingParameter.Rd);

        var intersectedVariable = _variableModelRepository.LoadAll(deviceUniqueId)
            .Where(item => !_variableValidator.IsValid(item.Register, item, request)
                           || !_variableValidator.IsValid(item.Register, item, rdRequest)).ToList();
        intersectedVariables = intersectedVariable.Select(RemoteVariableData.FromModel);
        return intersectedVariable.Count <= 0;
    }

    private void UpdateRelatedRequestParameters(
        VariableType variableType,
        uint register,
        int registerCount,
        uint bit,
        RemoteVariableData.ModbusFunction function,
        RemoteVariableModel model,
        Guid deviceGuid)
    {
        // Returns early when register, count, bit and both derived functions already match. The
        // variable type is not compared, so a change of type alone through these methods has no
        // effect.
        if (model.Register == register && model.RegisterCount == registerCount && model.Bit == bit
            && model.ReadFunction == RemoteVariableData.GetRs485ReadFunction(function) && model.WriteFunction == RemoteVariableData.GetRs485WriteFunction(function))
        {
            return;
        }

        // Snapshot taken before any change; each failure branch below restores what has been
        // changed up to that point.
        var lastRegister = model.Register;
        var lastRegisterCount = model.RegisterCount;
        var lastBit = model.Bit;
        var lastReadFunction = model.ReadFunction;
        var lastWriteFunction = model.WriteFunction;
        var lastType = model.Type;

        // Type and address fields are applied first, so the function validators judge each
        // function against the new layout.
        model.Type = variableType;
        model.Register = register;
        model.RegisterCount = registerCount;
        model.Bit = bit;

        var readFunction = RemoteVariableData.GetRs485ReadFunction(function);
        // A function is validated only when it differs from the current one; an unchanged function
        // is kept without a check.
        if (model.ReadFunction != readFunction)
        {
            if (!_variableValidator.IsValid(readFunction, model, new Rs485Request(Rs485ValidatingParameter.ReadFunction)))
            {
                // The previous type, register, count and bit are restored before throwing.
                model.Type = lastType;
                model.Register = lastRegister;
                model.RegisterCount = lastRegisterCount;
                model.Bit = lastBit;
                throw new InvalidOperationException(Resources.ModbusFunctionNotSupported);
            }

            model.ReadFunction = readFunction;
        }

        var writeFunction = RemoteVariableData.GetRs485WriteFunction(function);
        if (model.WriteFunction != writeFunction)
        {
            // ReadFunction is also restored here because it may have just been replaced above.
            if (!_variableValidator.IsValid(writeFunction, model, new Rs485Request(Rs485ValidatingParameter.WriteFunction)))
            {
                model.Type = lastType;
                model.Register = lastRegister;
                model.RegisterCount = lastRegisterCount;
                model.Bit = lastBit;
                model.ReadFunction = lastReadFunction;
                throw new InvalidOperationException(Resources.ModbusFunctionNotSupported);
            }

            model.WriteFunction = writeFunction;
        }

        // Final conflict scan across the device, run after both functions are set. A failure
        // restores all six fields.
        if (!CheckVariablesAddress(deviceGuid, out var intersectedVariables))
        {
            model.Type = lastType;
            model.Register = lastRegister;
            model.RegisterCount = lastRegisterCount;
            model.Bit = lastBit;
            model.ReadFunction = lastReadFunction;
            model.WriteFunction = lastWriteFunction;
            intersectedVariables = intersectedVariables.ToList();
            throw new DomainLayer.ContainersVer2.Exceptions.VariableAddressesIntersectedException(GenerateErrorMessage(model, intersectedVariables), intersectedVariables.Select(rvd => rvd.VariableUniqueId).ToArray());
        }
    }

    /// <summary>
    /// Uses the first conflicting variable whose name differs from the edited model's name, so the
    /// message names the other variable rather than the one being edited.
    /// </summary>
    private static string GenerateErrorMessage(IRs485VariableInfo model, IEnumerable<RemoteVariableData> intersectedVariables)
    {
        return string.Format(Resources.AddressBitAndFuncBusyChangeRegisterOrFunc,
            intersectedVariables.First(rvd => !string.Equals(rvd.Name, model.Name, StringComparison.CurrentCulture)).Name);
    }
}
