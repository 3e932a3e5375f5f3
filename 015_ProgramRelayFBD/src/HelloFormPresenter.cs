/*
 * Lets code outside a start-up window drive it through events: the internal methods raise resume,
 * break, text-change and loaded events for whoever subscribed, and ActivateMainForm brings the
 * constructor's form to the front.
 */
using System;
using System.Windows.Forms;

namespace ProgramRelayFBD
{
    public class HelloFormPresenter
    {
        private readonly Form _mainForm;

        public event EventHandler HelloFormResuming;

        public event EventHandler HelloFormBreaking;

        public event Action<object, string> TextActionChanged;

        public event EventHandler FormLoaded;

        public HelloFormPresenter(Form mainForm)
        {
            if (mainForm == null)
                throw new ArgumentNullException("mainForm");
            this._mainForm = mainForm;
        }

        internal void ResumeHelloWindow()
        {
            // Each raiser copies the event to a local first, so a handler removed between the null
            // check and the call cannot cause a NullReferenceException; with no subscribers
            // nothing happens.
            var resuming = HelloFormResuming;
            if (resuming != null)
                resuming(this, EventArgs.Empty);
        }

        internal void BreakHelloWindow()
        {
            var breaking = HelloFormBreaking;
            if (breaking != null)
                breaking(this, EventArgs.Empty);
        }

        internal void SetTextAction(string text)
        {
            var action = TextActionChanged;
            if (action != null)
                action(this, text);
        }

        private void FireFormLoaded()
        {
            var loaded = FormLoaded;
            if (loaded != null)
                loaded(this, EventArgs.Empty);
        }

        /// <summary>
        /// The same resource text goes to Trace and to TextActionChanged before FormLoaded fires.
        /// </summary>
        internal void EndLoadForm()
        {
            System.Diagnostics.Trace.WriteLine(Properties.Resources.String360);
            SetTextAction(Properties.Resources.String360);
            FireFormLoaded();
        }

        internal void ActivateMainForm()
        {
            _mainForm.Activate();
        }
    }
}
