namespace Jalmenex.ExternalInterfaces
{
    /// <summary>
    /// Model that saves itself as text, kept with the project.
    /// </summary>
    public interface IModelSerializable
    {
        string Serialize();
    }
}
