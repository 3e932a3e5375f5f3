/*
 * Carries the id of the ST function or function block that an export handler loads and writes to a
 * file.
 */
namespace ProgramRelayFBD.ApplicationLayer.ST.Exporting
{
    using System;

    public class ExportStProgramElementCommand
    {
        public Guid StProgramElementUId { get; }
        
        public ExportStProgramElementCommand(Guid stProgramElementUId)
        {
            StProgramElementUId = stProgramElementUId;
        }
    }
}
