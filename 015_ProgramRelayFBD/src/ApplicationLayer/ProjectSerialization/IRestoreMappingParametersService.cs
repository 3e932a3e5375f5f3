/*
 * Declares one void Restore call that receives an IVariableManager.
 */
namespace ProgramRelayFBD.ApplicationLayer.ProjectSerialization
{
    public interface IRestoreMappingParametersService
    {
        void Restore(IVariableManager variableManager);
    }
}
