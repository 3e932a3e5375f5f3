

/*
 * Internal contract exposing one read-only BaseVariableInfo to its callers.
 */
namespace ProgramRelayFBD
{
    internal interface IVariableDescriptorViewModel
    {
        #region Свойства

        /// <summary>
        /// Get-only here; implementations decide where the value comes from.
        /// </summary>
        BaseVariableInfo InfoVariable { get; }

        #endregion
    }
}
