/*
 * Contract for an object that removes an event registration.
 */
namespace CommandProcessor
{
	public interface IEventRegistrationRemover
	{
		void RemoveRegistration();
	}
}
