namespace Jalmenex.General
{
    /// <summary>
    /// An object that makes a full copy of itself and of everything it owns.
    /// </summary>
    public interface IDeepCloneable<out T>
    {
        T DeepClone();
    }
}
