/*
 * Data behind an information popup: the message GUID and a link with its display name, on top of
 * the base title, text and status image.
 */
using System;
using System.Drawing;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    internal class InformationMessageViewModel : BasePopupMessageViewModel
    {
        public Guid Uid { get; }
        public string NameLink { get; }
        public string Link { get; }
        /// <summary>
        /// Both commands are settable because the presenter assigns them after the view model has
        /// been built.
        /// </summary>
        public System.Windows.Input.ICommand NotShowAgainCommand { get; set; }
        public System.Windows.Input.ICommand OpenLinkCommand { get; set; }

        internal InformationMessageViewModel(Guid uid, string title, string message, string nameLink,
            string link, Image statusImage)
            : base(title, message, statusImage)
        {
            Uid = uid;
            NameLink = nameLink;
            Link = link;
        }
    }
}
