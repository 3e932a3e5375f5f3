/*
 * Holds the data an information popup shows: its id, optional link text and address, and two
 * commands the presenter assigns afterwards.
 */
using System;
using System.Drawing;
using System.Windows.Input;

namespace ProgramRelayFBD.ApplicationLayer;

internal class InformationMessageViewModel : BasePopupMessageViewModel
{
    internal InformationMessageViewModel(Guid uid, string title, string message,
        string? nameLink,
        string? link,
        Image statusImage)
        : base(title, message, statusImage)
    {
        Uid = uid;
        NameLink = nameLink;
        Link = link;
    }

    public Guid Uid { get; }
    public string? NameLink { get; }
    public string? Link { get; }
    /// <summary>
    /// Both commands stay null until the presenter sets them.
    /// </summary>
    public ICommand? NotShowAgainCommand { get; set; } 
    public ICommand? OpenLinkCommand { get; set; }
}
