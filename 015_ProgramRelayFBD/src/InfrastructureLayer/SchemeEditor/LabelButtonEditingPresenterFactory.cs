/*
 * Each Create call returns a new LabelButtonEditingPresenter, and every one gets the same
 * select-variable service and table pages factory that were passed to this constructor.
 */
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.ApplicationLayer;

namespace ProgramRelayFBD.InfrastructureLayer.SchemeEditor;

public sealed class LabelButtonEditingPresenterFactory : ILabelButtonEditingPresenterFactory
{
    private readonly ISelectVariableService _selectVariableService;
    private readonly BaseTablePagesFactory _tablePagesFactory;
    public LabelButtonEditingPresenterFactory(ISelectVariableService selectVariableService, BaseTablePagesFactory tablePagesFactory)
    {
        _selectVariableService = selectVariableService;
        _tablePagesFactory = tablePagesFactory;
    }
    public ILabelButtonEditingPresenter Create(object dataBoundItem)
    {
        return new LabelButtonEditingPresenter(_selectVariableService, _tablePagesFactory);
    }
}
