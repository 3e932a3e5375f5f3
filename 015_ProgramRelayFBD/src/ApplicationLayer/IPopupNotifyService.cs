/*
 * Popup notifications: messages and warnings shown once, batches of information messages, update
 * messages that return their view, and system messages that may hide automatically. Every member
 * is internal, so only this assembly can call them.
 */
using System.Collections.Generic;
using System.Drawing;
using ProgramRelayFBD.ApplicationLayer.Interfaces;

namespace ProgramRelayFBD.ApplicationLayer
{
    public interface IPopupNotifyService
    {
        internal void ShowMessageOnce(MessageItem messageItem, Image image);

        internal void ShowWarningMessageOnce(MessageItem messageItem);

        internal void ShowInformationMessages(IEnumerable<InformationMessageItem> informationMessages);

        internal IPopupMessageView ShowUpdateMessage(UpdateMessageItem messageItem, Image image);

        internal void ShowSystemMessage(MessageItem messageItem, bool isAutoHide, Image image);
    }
}
