/*
 * Stores system functions and looks one up by name.
 */
namespace ProgramRelayFBD.DomainLayer.ST
{
    public interface ISystemFuntionRepository
    {
        void Store(SystemFunction function);

        SystemFunction LoadByName(string name);
    }
}
