namespace Jalmenex.ExternalInterfaces
{
    /// <summary>
    /// Module that makes its model again from the text that the model's Serialize gave.
    /// </summary>
    public interface IModelDeserializable<out T>
    {
        T Deserialize(string data);
    }
}
