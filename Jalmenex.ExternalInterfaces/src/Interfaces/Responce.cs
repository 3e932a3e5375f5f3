namespace Jalmenex.ExternalInterfaces.Interfaces
{
    /// <summary>
    /// Answer of the host to a request of the module of parameter containers: success, or the
    /// error that stopped it.
    /// </summary>
    public class Responce
    {
        public static readonly Responce Successful = new Responce(null);

        protected Responce(string error)
        {
            Error = error;
        }

        public bool IsSuccessful => Error == null;

        public string Error { get; }

        public static Responce AsError(string error)
        {
            return new Responce(error ?? string.Empty);
        }
    }
}
