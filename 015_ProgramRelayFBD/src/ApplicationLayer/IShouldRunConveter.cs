/*
 * Decides from a file name whether the converter should run.
 */
namespace ProgramRelayFBD.ApplicationLayer
{
	public interface IShouldRunConveter
	{
		bool Should(string fileName);
	}
}
