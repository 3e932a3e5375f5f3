/*
 * Contract for a titled project property page that can report an error and apply its changes.
 */
namespace ProgramRelayFBD.DomainLayer.Interfaces
{
    public interface IProjectPropertyPage
    {
        string Text { get; }
        void OnOk();
        string GetError();
    }
}
