/*
 * Lets the user pick a variable for a container parameter. All three public methods call Select
 * and differ only in whether pages of remote variables are added. Select builds a page of RAM
 * variables fixed to the preferred type and, for a complex container, one remote page for each
 * slot holding non-master Modbus devices. It then shows all pages through the selection service
 * and returns the chosen variable's descriptor. The pages are disposed whatever the outcome.
 */
using System.Windows.Forms;
using DomainTemplates;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

/// <summary>
/// Выбор переменной для параметра контейнера: простой контейнер берет переменные прибора,
/// сложный (мастер Modbus) - еще и переменные подчиненных приборов. Отказ от выбора -
/// <see cref="OperationCanceledException"/>.
/// </summary>
internal sealed class SelectVariableFromContainersService : ISelectVariableFromContainersService
{
    private readonly ISelectVariableService _selectVariableService;
    private readonly IVariablePageFactory _variablePageFactory;
    private readonly VariableInfoManager _variableManager;
    private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;

    public SelectVariableFromContainersService(ISelectVariableService selectVariableService, IVariablePageFactory variablePageFactory,
        VariableInfoManager variableManager, IShowingMessage messenger, IProjectSettingsModelRepository projectSettingsModelRepo,
        DeviceDescription deviceDescription)
    {
        _selectVariableService = selectVariableService;
        _variablePageFactory = variablePageFactory;
        _variableManager = variableManager;
        _projectSettingsModelRepo = projectSettingsModelRepo;
    }

    public IVariableDescriptor SelectVariableFromSimpleContainer(VariableType preferVariableType, IVariableDescriptor current, ISpecification<BaseVariableInfo> specification)
    {
        return Select(preferVariableType, current, specification, false);
    }

    public IVariableDescriptor SelectVariableFromComplexContainer(VariableType preferVariableType, IVariableDescriptor current, ISpecification<BaseVariableInfo> variableSpecification)
    {
        return Select(preferVariableType, current, variableSpecification, true);
    }

    public IEnumerable<IVariableDescriptor> SelectVariablesFromComplexContainer(IEnumerable<VariableType> preferVariableTypes, IVariableDescriptor current, ISpecification<BaseVariableInfo> variableSpecification)
    {
        // Only the first preferred type is used; an empty sequence gives default(VariableType).
        // The result holds at most one descriptor, and a null selection gives an empty sequence.
        var selected = Select(preferVariableTypes.FirstOrDefault(), current, variableSpecification, true);
        return selected == null ? Enumerable.Empty<IVariableDescriptor>() : new[] { selected };
    }

    private IVariableDescriptor Select(VariableType preferVariableType, IVariableDescriptor current, ISpecification<BaseVariableInfo> specification, bool withRemoteVariables)
    {
        // The preferred type is also passed as the only allowed type, so each page offers
        // variables of that single type.
        var behaviorFactory = new FilterDataGridBehaviorFactory(preferVariableType, specification, new[] { preferVariableType });
        var pages = new List<IVariablesTablePage>
        {
            _variablePageFactory.CreateRamVariablesPage(behaviorFactory.GetRamVariablesPageBehavior(), VariablePageMode.FixedVariableType,
                VariablePageSelectionMode.PreferTypeOnly)
        };
        if (withRemoteVariables)
        {
            // One controller is shared by every remote page.
            var controller = new DocumentVariablesController(_variableManager, _projectSettingsModelRepo);
            // Devices in Master mode are left out. The rest are grouped by slot number, so each
            // page lists all the devices of one slot.
            var devices = _projectSettingsModelRepo.GetAll().OfType<IModbusDevice>().Where(item => item.Mode != Rs485Mode.Master)
                .GroupBy(item => item.GetSlotNumber());
            pages.AddRange(devices.Select(group => _variablePageFactory.CreateRemoteNetworkVariablesPage(
                behaviorFactory.GetRemoteVariablesPageBehavior(), group.Key, group.ToList(), controller, VariablePageMode.FixedVariableType)));
        }

        try
        {
            // A current descriptor that is not a BaseVariableInfo is passed as null. If the
            // service returns null, null is passed on.
            var selected = _selectVariableService.SelectVariableFromProjectDocument(pages, current as BaseVariableInfo, Resources.String419, null);
            return selected?.InfoVariable;
        }
        finally
        {
            // The finally block disposes every page, including the remote ones, even when
            // selection throws.
            foreach (var page in pages)
                page.Dispose();
        }
    }
}
