/*
 * Declares one call that shows an open-file dialog and returns a string.
 */
namespace ProgramRelayFBD.ApplicationLayer.ProjectSerialization
{
    public interface IOpenFileDialogPresenter
    {
        string ShowOpenFileDialog(string title, string filter, int filterIndex = 1);
    }
}
