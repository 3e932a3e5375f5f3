/*
 * A click handler that exposes a TargetType and handles a ShapeValue along with its variable type
 * and parent window.
 */
using System;
using System.Windows.Forms;
using ProgramRelayFBD.DomainLayer.Simulation;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.ApplicationLayer.OnlineDebugging;

public interface IShapeValueClickHandler
{
    Type TargetType { get; }
    void Handle(ShapeValue pinShape, VariableType variableType, IWin32Window parentWindow);
}
