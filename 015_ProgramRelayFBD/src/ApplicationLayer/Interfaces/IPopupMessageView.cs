/*
 * A popup with parameterless mouse-enter, mouse-leave and closed events, show and close calls, and
 * a move to a top coordinate.
 */
using System;

namespace ProgramRelayFBD.ApplicationLayer.Interfaces;

public interface IPopupMessageView
{
    event Action MouseEnter;
    event Action MouseLeave;
    event Action Closed;

    void Show();
    void Close();
    void MoveTo(double top);
}
