namespace Jalmenex.ExternalInterfaces.Interfaces
{
    /// <summary>
    /// A plug-in module that the host finds and composes.
    /// </summary>
    public interface IModule
    {
        void Initialize(IModuleHost host);

        INodeContainer CreateNodeContainer(IModelInfo model);
    }
}
