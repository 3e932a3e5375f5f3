/*
 * Builds the standard set of variable table pages for a drawing, passing false to the base helper.
 */
using System.Collections.Generic;

namespace ProgramRelayFBD.DomainLayer.Factories
{
    internal sealed class DefaultTablePagesFactory : BaseTablePagesFactory
    {
        internal override IEnumerable<IVariablesTablePage> Create(DrawingDocument drawing, FormPresenter mainPresenter)
        {
            var variablePageFactory = mainPresenter.CreateVariablePageFactory(drawing);

            // The watch-list factory passes true where this one passes false.
            return GetStandartPageCollection(variablePageFactory, drawing, false, mainPresenter);
        }
    }
}
