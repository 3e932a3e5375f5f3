namespace Jalmenex.ExternalInterfaces.Interfaces
{
    /// <summary>
    /// List of the results of an operation that the user reads.
    /// </summary>
    public interface IMessageLog
    {
        void ClearMessages();

        void AddError(string message);

        void AddSuccess(string message);
    }
}
