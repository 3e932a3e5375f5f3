/*
 * Handles hyperlinks of the form "show document <guid>" by asking the main presenter to open the
 * editor for that document. It ignores any other link text. Failures are shown in message boxes
 * owned by the given window.
 */
using System;
using System.Windows.Forms;
using Jalmenex.ExternalInterfaces;
using Jalmenex.General;
using Jalmenex.MessageBox;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.HyperLinks
{
    public sealed class ShowMacroEditorProcessor : IHyperLinkProcessor
    {
        private readonly FormPresenter _mainPresenter;
        private readonly IWin32Window _owner;

        public ShowMacroEditorProcessor(FormPresenter mainPresenter, IWin32Window owner)
		{
			_mainPresenter = mainPresenter;
            _owner = owner;
		}

		/// <summary>
		/// As an async void handler it returns to its caller at the first await, so the catch
		/// blocks below are where failures inside the try are reported.
		/// </summary>
		public async void Handle(string uri)
        {
            if (!uri.StartsWith("show document"))
				return;

			try
            {
                // For "show document X" the prefix is removed and the rest trimmed before
                // Guid.Parse; if X is not a valid GUID the parse throws, and the general catch
                // shows that message. Messages the editor reports through the callback appear as
                // exclamation warnings, not errors.
                await _mainPresenter.ShowDocumentEditor(Guid.Parse(uri.Replace("show document", string.Empty).Trim()), message => MessageBoxEx.Show(message, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation, _owner));
            }
            catch (AggregateException exception)
            {
                // AggregateException is unwrapped here. The innermost cause's message is shown as
                // an error.
                MessageBoxEx.Show(exception.Flatten().GetBaseInnerException().Message, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Error, _owner);
			}
            catch (Exception exception)
            {
                // Any other exception, including a failed Guid.Parse, shows its own message
                // directly as an error.
                MessageBoxEx.Show(exception.Message, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Error, _owner);
            }
        }
    }
}
