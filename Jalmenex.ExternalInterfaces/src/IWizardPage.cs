using System;

namespace Jalmenex.ExternalInterfaces
{
    /// <summary>
    /// Page of a wizard. The wizard hands the tag of a page on to the next one.
    /// </summary>
    public interface IWizardPage : IDisposable
    {
        IWizard Wizard { get; set; }

        string Title { get; }

        object Tag { get; set; }

        /// <summary>
        /// A skipped page is passed over in both directions.
        /// </summary>
        bool IsSkip { get; }

        /// <summary>
        /// Called when the page is shown.
        /// </summary>
        void Activate();

        /// <summary>
        /// Called on Next; false keeps the wizard on the page.
        /// </summary>
        bool StepForward();

        /// <summary>
        /// Called on Finish; false keeps the wizard open.
        /// </summary>
        bool Finish();

        void OnGoingToNext();

        void OnGoneToNext();

        void OnGoingToPrevious();

        void OnCancel();
    }
}
