/*
 * Immutable request to restart the application, optionally reopening a project file; instances
 * come only from the three factory methods, since the constructor is private.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Details
{
  internal sealed class ApplicationRestartState
  {
    private ApplicationRestartState(bool isRequested, string projectFilePath)
    {
      IsRequested = isRequested;
      ProjectFilePath = projectFilePath;
    }

    public bool IsRequested { get; }

    public string ProjectFilePath { get; }

    public static ApplicationRestartState None()
    {
      return new ApplicationRestartState(false, null);
    }

    public static ApplicationRestartState WithoutProject()
    {
      return new ApplicationRestartState(true, null);
    }

    public static ApplicationRestartState WithProject(string projectFilePath)
    {
      // Null, empty or whitespace paths become null, so WithProject("  ") gives the same property
      // values as WithoutProject().
      return new ApplicationRestartState(true, string.IsNullOrWhiteSpace(projectFilePath) ? null : projectFilePath);
    }
  }
}
