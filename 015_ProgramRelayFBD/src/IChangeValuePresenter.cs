/*
 * Presenter contract: Aply takes input text and a target type; Title, TextInput and Result expose
 * its state.
 */
using System;
namespace ProgramRelayFBD
{
    public interface IChangeValuePresenter
    {
        string Title { get; }
        string TextInput { get; }
        object Result { get; }
        void Aply(string textValue, Type typeValue);
    }
}
