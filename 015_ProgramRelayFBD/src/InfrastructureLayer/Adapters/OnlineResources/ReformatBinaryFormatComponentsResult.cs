/*
 * Carries the path of one old component file; the processor yields one of these for each
 * successful conversion.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineResources
{
	public class ReformatBinaryFormatComponentsResult
	{
		#region Properties

		public string OldComponentFileName { get; }

		#endregion

		#region Construction and destruction

		public ReformatBinaryFormatComponentsResult(string oldComponentFileName)
		{
			OldComponentFileName = oldComponentFileName;
		}

		#endregion
	}
}
