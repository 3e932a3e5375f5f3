/*
 * Deletes a single file by name.
 */
namespace ProgramRelayFBD.ApplicationLayer
{
	public interface IDeleteFileService
	{
		void Delete(string fileName);
	}
}
