/*
 * Drives a wizard view through two event handlers. Before display, the view's Tag is handed to the
 * first page; on load, that page is shown and told it has been reached. Disposing unhooks both
 * handlers the first time, and later calls do nothing.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    using Jalmenex.ExternalInterfaces;
    using Jalmenex.ExternalInterfaces.Interfaces;
    using Jalmenex.MessageBox;
    using Jalmenex.ProgrammableRelay;
    using ProgramRelayFBD.Presenters;
    using System;

    internal class WizardPresenter : MVP.BasePresenter<IWizardView>, IDisposable
    {
        private bool disposed = false;

        public WizardPresenter(IWizardView view)
            : base(view)
        {
            View.Initializing += View_Initializing;
            View.Load += View_Load;
        }

        private void View_Load(object sender, EventArgs e)
        {
            // Requires at least one page, since Pages[0] is read here without the count check that
            // the Initializing handler makes.
            IWizardPage firstPage = View.Pages[0];
            View.SetContent(firstPage);
            firstPage.OnGoneToNext();
        }

        private void View_Initializing(object sender, EventArgs e)
        {
            if (_view.Pages.Count > 0)
            {
                _view.Pages[0].Tag = View.Tag;
            }
        }

        #region Cleanup Code

        /// <summary>
        /// Only the disposing path unsubscribes, and the flag makes repeated calls harmless.
        /// </summary>
        private void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (!disposed)
            {
                if (disposing)
                {
                    View.Initializing -= View_Initializing;
                    View.Load -= View_Load;
                }
                // Note disposing has been done.
                disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
