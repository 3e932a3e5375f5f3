using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using ContainerParametersModule.DomainLayer;
using ContainerParametersModule.PresentationLayer;
using ContainerParametersModule.Properties;
using Jalmenex.DeviceContainersVer2;
using Jalmenex.DeviceContainersVer2.Entities;
using Jalmenex.DeviceContainersVer2.Services;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Nevron.UI.WinForm.Controls;

namespace ContainerParametersModule.ApplicationLayer;

/// <summary>
/// Shows the parameters that the container descriptions of the device instance name, reads them
/// from the device and writes those the user changed; written Ethernet settings are applied.
/// </summary>
public class ContainerParametersPresenter : INodeContainer
{
    private readonly ContainerParametersModel _model;
    private readonly IParametersContainerModuleHost _host;
    private readonly NTreeNode _treeNode;
    private readonly ContainerParametersView _view;

    public ContainerParametersPresenter(ContainerParametersModel model, IParametersContainerModuleHost host)
    {
        _model = model;
        _host = host;
        Parameters = LoadParameters().Where(item => !model.IsEthernet || item.IsIpAddress).ToList();
        _treeNode = new TreeNodeEx(this, new NCommand[0]) { Text = model.IsEthernet ? Resources.Ethernet : Resources.Parameters };
        _view = new ContainerParametersView(this);
    }

    public IReadOnlyList<ContainerParameter> Parameters { get; }

    #region INodeContainer implementation

    public Control TopControl => null;

    public Control Content => _view;

    public void UpdateTreeNodeText() { }

    public NTreeNode GetTreeNode() => _treeNode;

    public IModelInfo GetModelInfo() => _model;

    /// <summary>
    /// The values are read through the host, not as device parameters, so there is nothing to take.
    /// </summary>
    public void UpdateModelFromParameters(out string error) => error = string.Empty;

    public ValidationResult ValidateData() => ValidationResult.Success;

    #endregion

    public void Dispose() => _view.Dispose();

    /// <summary>
    /// A parameter that fails keeps its value and shows the error; no exception leaves.
    /// </summary>
    public async Task ReadAsync(IWin32Window owner)
    {
        try
        {
            var responce = await _host.ReadParameters(new ModbusParameterRequest(Parameters.Select(item => item.ToModbusParameter())));
            for (var i = 0; i < Parameters.Count; i++)
                Parameters[i].Take(responce.Parameters[i], responce.Errors[i]);
        }
        catch (Exception e)
        {
            _host.ShowMessage(e.Message, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation, owner);
        }
    }

    /// <summary>
    /// Writes the changed parameters; the host asks for the password of the device when it does not
    /// know it, and cancelled there, nothing is written.
    /// </summary>
    public async Task WriteAsync(IWin32Window owner)
    {
        var changed = Parameters.Where(item => item.IsModified).ToList();
        if (changed.Count == 0)
            return;
        try
        {
            var responce = await _host.WriteParameters(new WritingModbusParameterRequest(changed.Select(item => item.ToModbusParameter()), owner));
            if (responce is ModbusParameterResponce written)
            {
                for (var i = 0; i < changed.Count; i++)
                    changed[i].Take(written.Parameters[i], written.Errors[i]);
            }
            else if (!responce.IsSuccessful)
            {
                _host.ShowMessage(responce.Error, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation, owner);
                return;
            }

            if (_model.IsEthernet && changed.All(item => item.Error == null))
            {
                // No parameter to apply them: the device restarts with them.
                var applied = await _host.ApplyEthernetSettings(new ApplyEthernetSettingsRequest(default, owner));
                if (!applied.IsSuccessful)
                    _host.ShowMessage(applied.Error, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation, owner);
            }
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception e)
        {
            _host.ShowMessage(e.Message, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation, owner);
        }
    }

    /// <summary>
    /// The parameters of the catalogs of each container description, in their order; those with no
    /// Modbus register are not on the device.
    /// </summary>
    private IEnumerable<ContainerParameter> LoadParameters()
    {
        foreach (var fileName in _host.GetSupportedContainerDescriptorFileNames(_model.DeviceInstanceUId))
        {
            List<DescriptionItem> items;
            using (var stream = File.OpenRead(fileName))
                items = DescriptionItemSerializer.Deserialze(stream).ToList();
            var containerName = items.GetContainerName() ?? Path.GetFileNameWithoutExtension(fileName);
            var catalogs = new ParametersCatalogFactory(items.GetNodes("PROPERTIES").SelectMany(item => item.Children),
                    items.GetNodes("DESCRIPTORS").SelectMany(item => item.Children), new FindDescriptorSectionService(), 0, null)
                .CreateCatalogWithParameters(items.GetNodes("NODE_KAT"), new StringConverter(), null, null);
            foreach (var parameter in catalogs.SelectMany(GetParameters).Where(item => item.GetModbusRegister() != null))
                yield return new ContainerParameter(containerName, parameter);
        }
    }

    private static IEnumerable<Parameter> GetParameters(ParametersCatalog catalog) =>
        catalog.GetParameters().Concat(catalog.GetNestedCatalogs().SelectMany(GetParameters));
}
