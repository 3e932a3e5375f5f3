/*
 * Lets a variable be selected from the current document or from given project pages, starting from
 * the current variable info, with text for a nullable page. The current-document form takes an
 * optional owner window and pages factory.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace ProgramRelayFBD.ApplicationLayer
{
    public interface ISelectVariableService
    {
        VariableInfoBaseDecorator SelectVariableFromCurrentDocument(BaseVariableInfo currentVariableInfo,
            string textNullablePage, IWin32Window owner = null, ITablePagesFactory pagesFactory = null);

        VariableInfoBaseDecorator SelectVariableFromProjectDocument(IEnumerable<IVariablesTablePage> pages,
            BaseVariableInfo currentVariableInfo, string textNullablePage, IWin32Window owner);
    }
}
