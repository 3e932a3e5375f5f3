/*
 * Holds an algorithm's name, group, number and version, and turns three of them into device
 * parameters. The values can be copied into an immutable snapshot and rebuilt from one. The model
 * reports that it is never modified, and it has no parent or children.
 */
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.DomainLayer.Entities;

public sealed class AlgorithmPropertiesModel : IAlgorithmModelProperties
{
    public string Name { get; set; }

    public string Version { get; set; }

    public string Number { get; set; }

    public string Group { get; set; }

    public AlgorithmPropertiesModel()
    {
    }

    internal AlgorithmPropertiesModel(AlgorithmPropertiesSnapshot snapshot)
    {
        Name = snapshot.Name;
        Group = snapshot.Group;
        Number = snapshot.Number;
        Version = snapshot.Version;
    }

    /// <summary>
    ///     always false
    /// </summary>
    public bool IsModified
    {
        get => false;
        // Assignments are ignored, so the getter stays false.
        set { }
    }

    public IModelInfo ParentModelInfo => null;

    public INodeContainer CreateNodeContainer(IModuleHost host)
    {
        // Node container creation is left to the shared empty presenter factory.
        return EmptyPresenterFactory.Instance.CreateNodeContainer(this, host);
    }

    public IList<IModelInfo> GetModelChildren()
    {
        return Array.Empty<IModelInfo>();
    }

    /// <summary>
    /// Group and number go to "DEV" indexes 1 and 2, and version goes to "VER" index 1. Name is not
    /// sent. A null or empty value is sent as a single space, so a missing group becomes " ".
    /// </summary>
    public IEnumerable<IParameter> GetDeviceParameters(IDeviceParameterFactory parameterFactory)
    {
        yield return new Parameter("DEV", typeof(string), 1, Resources.AlgorithmGroup)
        {
            Value = string.IsNullOrEmpty(Group) ? " " : Group
        };
        yield return new Parameter("DEV", typeof(string), 2, Resources.AlgorithmNumber)
        {
            Value = string.IsNullOrEmpty(Number) ? " " : Number
        };
        yield return new Parameter("VER", typeof(string), 1, Resources.AlgorithmVersion)
        {
            Value = string.IsNullOrEmpty(Version) ? " " : Version
        };
    }

    internal AlgorithmPropertiesSnapshot CreateSnapshot()
    {
        return new AlgorithmPropertiesSnapshot(Name, Group, Number, Version);
    }
}
