/*
 * Serializable record of one linker change, kept in a device's settings differences list. From
 * builds it out of a LinkerChange, and the repository turns it back into one. It implements
 * IModelInfo only so it can sit in that list: it never reports itself modified, has no parent, and
 * refuses node, child and parameter requests.
 */
using ProgramRelayFBD.DomainLayer.ContainersVer2.Linker;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels.DeviceDifferences;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.DeviceSettings;

[Serializable]
public class LinkerStoreModel : BaseDeviceDifferencesStoreModel, IModelInfo
{
    public LinkerChangeAction Action { get; init; }
    public string Modifier { get; init; }
    public string Value { get; init; }
    public int ParameterId { get; init; }
    
    public string ContainerName { get; init; }

    public static LinkerStoreModel From(LinkerChange linkerChange)
    {
        // Flattens the modifier entry and parameter location into plain properties.
        var model = new LinkerStoreModel()
        {
            Action = linkerChange.Action,
            Modifier = linkerChange.Modifier.Modifier,
            Value = linkerChange.Modifier.Value,
            ParameterId = linkerChange.ParameterLocation.ParameterId,
            ContainerName = linkerChange.ParameterLocation.ContainerName
        };
        
        return model;
    }
    public override int Discriminator => 2;
    
    #region IModelInfo

    public LinkerStoreModel()
    {
    }
    
    /// <summary>
    /// Always reports unmodified and ignores any assignment.
    /// </summary>
    public bool IsModified
    {
        get => false;
        set { }
    }

    public IModelInfo ParentModelInfo => null;

    /// <summary>
    /// Throws NotSupportedException, because this record has no tree node.
    /// </summary>
    public INodeContainer CreateNodeContainer(IModuleHost host)
    {
        throw new NotSupportedException();
    }

    public IList<IModelInfo> GetModelChildren()
    {
        throw new NotSupportedException();
    }

    public IEnumerable<IParameter> GetDeviceParameters(IDeviceParameterFactory parameterFactory)
    {
        throw new NotSupportedException();
    }

    #endregion
}
