/*
 * Turns a request to change a simulated variable's value into a command queued before the next
 * compilation. The service finds the variable by unique id through a filtering specification. The
 * command later writes the value into the matching variable of the compiled program.
 */
using System;
using DomainTemplates;
using ProgramRelayFBD.ApplicationLayer.Commands;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer.VariableDescriptors.VariableReferences.Specifications;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.ApplicationLayer.Simulation
{
    internal sealed class UpdateSimulationVariableService
    {
	    private readonly ISimulationVariableRepository _variableRepository;
	    private readonly ISpecification<BaseVariableInfo> _variableSpecification;

	    public UpdateSimulationVariableService(ISimulationVariableRepository variableRepository)
	    {
		    _variableRepository = variableRepository ?? throw new ArgumentNullException(nameof(variableRepository));
		    // Lookups return only variables matching VariableWithAnyExternalReferences; an id with
		    // no match is ignored and no command is queued.
		    _variableSpecification = new VariableWithAnyExternalReferences();
	    }

	    public void UpdateByVariableInfo(Guid variableInfoUId, string newValue, IAddCompileCommandService addCompileCommandService)
	    {
		    if (Equals(Guid.Empty, variableInfoUId))
			    throw new ArgumentException(nameof(variableInfoUId));

		    var variableInfo = _variableRepository.GetByUniqueId(variableInfoUId, _variableSpecification);

		    if (variableInfo != null)
		    {
			    var command = new UpdateVariableValueCommand(variableInfo, newValue);
			    addCompileCommandService.AddBeforeCompileCommand(command);
		    }
	    }
    }

    internal sealed class UpdateVariableValueCommand : BaseVariableValueCommitCommand
    {
	    private readonly BaseVariableInfo _variableInfo;
	    private readonly string _newValue;

	    public UpdateVariableValueCommand(BaseVariableInfo variableInfo, string newValue)
	    {
		    _variableInfo = variableInfo ?? throw new ArgumentNullException(nameof(variableInfo));
		    _newValue = newValue ?? throw new ArgumentNullException(nameof(newValue));
	    }

	    protected override IVariableDescriptor VariableInfo => _variableInfo;

	    public override void Execute(ProgramCode program)
	    {
		    // The variable is resolved against the program passed to Execute; if it has no
		    // counterpart there, an InvalidOperationException is thrown before any value is set.
		    BaseVariable realVariable = _variableInfo.GetRealVariable(program) ?? throw new InvalidOperationException();

		    try
		    {
			    realVariable.SetSimulationValue(_newValue);

			    if (_variableInfo is IArrayElementVariableInfo arrayElementVariableInfo)
				    UpdateArraySimulationValue(arrayElementVariableInfo, realVariable, program);
		    }
		    catch (Exception ex)
		    {
			    // Any failure while setting the value, including the array element step, is
			    // rethrown as InvalidOperationException keeping the original message and inner
			    // exception.
			    throw new InvalidOperationException(ex.Message, ex);
		    }
	    }

	    /// <summary>
	    /// Cancel does nothing, so a value already written is not rolled back.
	    /// </summary>
	    public override void Cancel()
	    {
	    }
    }
}
