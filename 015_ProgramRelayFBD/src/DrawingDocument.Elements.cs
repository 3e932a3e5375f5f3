using System;
using Nevron.Diagram;
using ProgramRelayFBD.DomainLayer;

namespace ProgramRelayFBD
{
	public partial class DrawingDocument
	{
		/// <summary>
		/// Shows the element in the warning style until the next CommitConnectorsFlash that does not
		/// mark it again; the message becomes its tip.
		/// </summary>
		public void HighlightWarningElement(NStyleableElement element, string message = null)
		{
			if (element == null)
			{
				throw new ArgumentNullException(nameof(element));
			}

			if (message != null)
			{
				(element.Style ??= new NStyle()).InteractivityStyle = new NInteractivityStyle(message);
			}

			GetWarningElementService().AddElement(element);
		}

		/// <summary>
		/// Applies the warnings marked since the last call and clears those not marked again.
		/// </summary>
		public void CommitConnectorsFlash()
		{
			GetWarningElementService().CommitElements();
		}

		private WarningElementService GetWarningElementService()
		{
			return (WarningElementService)GetServiceOfType(typeof(WarningElementService));
		}
	}
}
