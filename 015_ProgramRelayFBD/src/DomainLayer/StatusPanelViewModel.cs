/*
 * View model holding one text value; the setter stores it without raising any change notification.
 */
using MVP;

namespace ProgramRelayFBD.DomainLayer
{
	internal sealed class StatusPanelViewModel : BaseViewModel
	{
		private string _text;

		public string Text
		{
			get
			{
				return _text;
			}
			set
			{
				_text = value;
			}
		}
	}
}
