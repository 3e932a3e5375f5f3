/*
 * Declares one asynchronous Save that takes an IDocument together with a serialization view, an
 * outgoing message stream and a serialization presenter.
 */
using System.Threading.Tasks;
using Jalmenex.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.Behaviors;
using Jalmenex.General.Interfaces;

namespace ProgramRelayFBD.ApplicationLayer.ProjectSerialization
{
    public interface ISaveAnyDocumentService
    {
        Task Save(IDocument document, ISerializationView mainView, IMessageStreamOut messageStreamOut, ISerializationPresenter serializationPresenter);
    }
}
