namespace Jalmenex.ExternalInterfaces.Interfaces
{
    /// <summary>
    /// Model of the properties of the program: its name, number, group and version.
    /// </summary>
    public interface IAlgorithmModelProperties : IModelInfo
    {
    }
}
