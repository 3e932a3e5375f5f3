/*
 * Factory that creates a build environment for writing user programs.
 */
namespace ProgramRelayFBD.ApplicationLayer
{
    public interface IBuildEnvironmentFactory
    {
        IBuildEnvironment CreateBuildEnvironment();
    }
}
