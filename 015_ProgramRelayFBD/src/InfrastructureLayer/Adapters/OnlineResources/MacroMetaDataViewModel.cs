/*
 * Carries the texts, image, pin lists and version flag shown for one macro's metadata, and holds
 * no logic.
 */
using System.Collections.Generic;
using System.Drawing;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineResources
{
	public class MacroMetaDataViewModel
	{
        #region Public Properties

		public string HeaderText { get; init; }
		public Image Image { get; init; }
		public string CreationData { get; init; }
		public string ModificationData { get; init; }
		public string Author { get; init; }
		public string Group { get; init; }
		public string Access { get; init; }
		public string VersionInfo { get; init; }
		/// <summary>
		/// Inputs and Outputs start as empty lists, so a view model built without them can still be
		/// enumerated.
		/// </summary>
		public IReadOnlyCollection<ComponentPinViewModel> Inputs { get; init; } = new List<ComponentPinViewModel>();
		public IReadOnlyCollection<ComponentPinViewModel> Outputs { get; init; } = new List<ComponentPinViewModel>();
		public bool IsComponentOfRequiredVersion { get; init; }

		#endregion Public Properties
	}
}
