/*
 * Declares Execute, which takes a usages panel presenter and returns UsageData items.
 */
using System.Collections.Generic;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;

namespace ProgramRelayFBD.ApplicationLayer.ST;

public interface IRefreshUsagesCommand
{
    IEnumerable<UsageData> Execute(IUsagesPanelPresenter presenter);
}
