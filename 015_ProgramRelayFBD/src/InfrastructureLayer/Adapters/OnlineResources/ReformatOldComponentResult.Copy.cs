/*
 * Immutable pair holding an old component file name and its new file name, both set once in the
 * constructor.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineResources
{
	public class ReformatOldComponentResult
	{
		#region Properties

		public string OldFileName { get; }

		public string NewFileName { get; }

		#endregion

		#region Construction and destruction

		public ReformatOldComponentResult(string oldFileName, string newFileName)
		{
			OldFileName = oldFileName;
			NewFileName = newFileName;
		}

		#endregion
	}
}
