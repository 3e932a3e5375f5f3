/*
 * Extends IDrawingView with BeginInit and EndInit calls and with aligning a node list to the grid.
 */
using Nevron.Dom;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    public interface ISchemeView : IDrawingView
    {
        void BeginInit();

        void EndInit();

        void AlignToGrid(NNodeList nodes);
    }
}
