/*
 * Describes one usage location inside a unit: the unit's Guid, the line number, the position
 * within the line, the length and the text found there.
 */
using System;

namespace STContext.Messages
{
    public class CompilationUnitUsage
    {
        public Guid UnitUId { get; }

        public int LineNumber { get; }

        public int LinePosition { get; }

        public int Length { get; }

        public string Text { get; }

        /// <summary>
        /// In this parameter list the text comes before the length, while the properties declare
        /// length first.
        /// </summary>
        public CompilationUnitUsage(Guid unitUId, int lineNumber, int linePosition, string text, int length)
        {
            this.LineNumber = lineNumber;
            this.LinePosition = linePosition;
            this.Text = text;
            this.Length = length;
            this.UnitUId = unitUId;
        }
    }
}
