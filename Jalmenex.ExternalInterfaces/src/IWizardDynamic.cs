using System.Collections.Generic;

namespace Jalmenex.ExternalInterfaces
{
    /// <summary>
    /// Wizard whose pages change while it runs.
    /// </summary>
    public interface IWizardDynamic
    {
        void AddPages(IEnumerable<IWizardPage> pages);

        /// <summary>
        /// Takes the pages out of the wizard without disposing them.
        /// </summary>
        void RemovePages(IEnumerable<IWizardPage> pages);

        /// <summary>
        /// Takes out and disposes every page after the given one.
        /// </summary>
        void RemoveAllPagesAfter(IWizardPage page);

        /// <summary>
        /// Does what the Next button does.
        /// </summary>
        void FireWizardNext();

        /// <summary>
        /// Shows Finish instead of Next when true.
        /// </summary>
        void SetFinish(bool finished);
    }
}
