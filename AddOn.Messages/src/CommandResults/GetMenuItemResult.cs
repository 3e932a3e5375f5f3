using System;
using CommandProcessor;

namespace AddOn.Messages.CommandResults
{
    /// <summary>
    /// The menu item of an add-on and the id of the command it starts.
    /// </summary>
    public sealed class GetMenuItemResult : CommandResult
    {
        public GetMenuItemResult(Guid commandUId, string title, string description)
        {
            CommandUId = commandUId;
            Title = title;
            Description = description;
        }

        public Guid CommandUId { get; }

        public string Title { get; }

        public string Description { get; }
    }
}
