/*
 * Holds display-ready metadata for a component: text fields already formatted as strings, an
 * image, and read-only collections of input and output pins. All properties are init-only, so an
 * object initializer sets their values once.
 */
using System.Drawing;
using ProgramRelayFBD.ApplicationLayer;
using System.Collections.Generic;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineResources;

public class StComponentMetaDataViewModel
{
	#region Properties

	public string HeaderText { get; init; }

	public Image Image { get; init; }

	public string CreationData { get; init; }

	public string ModificationData { get; init; }

	public string Author { get; init; }

	public string Group { get; init; }

	public string HasPassword { get; init; }

	public string VersionInfo { get; init; }

	public IReadOnlyCollection<ComponentPinViewModel> Inputs { get; init; }

	public IReadOnlyCollection<ComponentPinViewModel> Outputs { get; init; }
        
	public bool IsComponentOfRequiredVersion { get; init; }
	#endregion
}
