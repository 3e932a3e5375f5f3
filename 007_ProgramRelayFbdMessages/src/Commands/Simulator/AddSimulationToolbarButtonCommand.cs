/*
 * Command describing a simulation toolbar button: description text, a System.Drawing image and a
 * Guid key; RemoveSimulationToolbarButtonCommand likewise names a button by Guid.
 */
using System;
using System.Drawing;
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Commands.Simulator
{
    public sealed class AddSimulationToolbarButtonCommand : Command
	{
		public string Description { get; }
		public Image Image { get; }
        public Guid CommandUniqueid { get; }
		public int InsertionIndex { get; }

        /// <summary>
        /// insertionIndex defaults to -1 when omitted, and no range check is made.
        /// </summary>
        public AddSimulationToolbarButtonCommand(string description, Image image, Guid commandUniqueid, int insertionIndex = -1)
		{
			Description = description;
            Image = image;
            CommandUniqueid = commandUniqueid;
            InsertionIndex = insertionIndex;
        }
	}
}
