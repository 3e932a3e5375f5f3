/*
 * Immutable pair of a component's old and new file names, both fixed by the constructor.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineResources
{
    public class ReformatOldComponentResult
    {
        #region Properties
        public string OldFileName { get; }
        public string NewFileName { get; }
        #endregion

        #region ctor
        public ReformatOldComponentResult(string oldFileName, string newFileName)
        {
            OldFileName = oldFileName;
            NewFileName = newFileName;
        }
        #endregion
    }
}
