using System.Collections.Generic;
using Nevron.Dom;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor
{
    /// <summary>
    /// Service of a scheme view that redraws the elements put on the scheme by a paste in their
    /// editing look; a paused service leaves them as they came.
    /// </summary>
    public sealed class VisualyUpdateElementsService : NService
    {
        public VisualyUpdateElementsService()
        {
            Name = nameof(VisualyUpdateElementsService);
        }

        public void Update(IEnumerable<Element> elements)
        {
            if (Status != ServiceStatus.Running)
                return;

            foreach (var element in elements)
            {
                element.SetDefaultState();
                element.SmartRefresh();
            }
        }
    }
}
