/*
 * Declares two asynchronous saves for a Macro. Save takes a serialization view and a message
 * stream, while SaveAs takes a new name and the main presenter.
 */
using System.Threading.Tasks;
using Jalmenex.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.Behaviors;

namespace ProgramRelayFBD.ApplicationLayer.ProjectSerialization
{
    public interface ISaveMacroService
    {
        Task Save(Macro macro, ISerializationView mainView, IMessageStreamOut messageStreamOut);
        Task SaveAs(Macro macro, string newName, IMainPresenter mainPresenter);
    }
}
