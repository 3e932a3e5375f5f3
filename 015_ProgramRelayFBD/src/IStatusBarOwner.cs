/*
 * Status bar messages: warnings, optionally tied to diagram nodes, errors, status text with
 * severity and image, or from compiler error data, plus resets for the message and control
 * tooltip.
 */
using System.Collections.Generic;
using Nevron.Dom;
using ProgramRelayFBD.DomainLayer.Compilers;

namespace ProgramRelayFBD
{
    public interface IStatusBarOwner
    {
        void SetExclamationMessage(string text);
        void SetExclamationMessage(string text, IReadOnlyList<INNode> nodes);
        void SetErrorMessage(string text);
        void SetStatusMessage(string text, ProgramErrorSeverityStatus status, System.Drawing.Image image);
        void SetStatusMessage(string text);
        void SetStatusMessage(CompilerErrorData data);
        void ResetStatusMessage();
        void ResetControlTooltip();
    }
}
