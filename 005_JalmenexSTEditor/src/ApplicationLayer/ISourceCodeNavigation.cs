using Jalmenex.STLanguage.Application.BoundaryObjects;

namespace Jalmenex.STEditor.ApplicationLayer
{
    public interface ISourceCodeNavigation
    {
        /// <summary>
        /// Shows the selection in the file's editor; false when there is no such file.
        /// </summary>
        bool TryNavigateTo(NavigationData navigationData, string sourceFileId);
    }
}
