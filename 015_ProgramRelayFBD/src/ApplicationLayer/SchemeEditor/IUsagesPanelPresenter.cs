/*
 * Declares a settable panel title and status line text, plus a call that shows a titled list of
 * UsageData.
 */
using System.Collections.Generic;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor
{
    public interface IUsagesPanelPresenter
    {
        string PanelTitle { get; set; }

        string StatusLineText { get; set; }

        void ShowUsagesPanel(string title, IEnumerable<UsageData> functionUsages);
    }
}
