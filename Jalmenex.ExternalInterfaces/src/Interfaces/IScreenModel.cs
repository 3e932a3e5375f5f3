namespace Jalmenex.ExternalInterfaces.Interfaces
{
    /// <summary>
    /// Model of the device screen that a screen module of the device family creates.
    /// </summary>
    public interface IScreenModel : IModelInfo
    {
    }
}
