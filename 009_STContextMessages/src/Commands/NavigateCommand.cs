/*
 * Requests navigation to a unit by Guid, with the selection held in a NavigationData object that
 * is stored by reference and not copied.
 */
using CommandProcessor;
using System;

namespace STContext.Messages.Commands
{
    public class NavigateCommand : Command
    {
        public NavigateCommand(Guid unitUid, NavigationData selectionPosition)
        {
            this.SelectionPosition = selectionPosition;
            this.UnitUid = unitUid;
        }

        public Guid UnitUid { get; }

        public NavigationData SelectionPosition { get; }
    }
}
