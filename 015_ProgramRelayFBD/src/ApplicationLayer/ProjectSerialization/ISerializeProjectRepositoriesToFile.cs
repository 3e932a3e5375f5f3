/*
 * Declares one asynchronous Save whose only argument is a target file name.
 */
using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer.ProjectSerialization
{
    public interface ISerializeProjectRepositoriesToFile
    {
        Task Save(string fileName);
    }
}
