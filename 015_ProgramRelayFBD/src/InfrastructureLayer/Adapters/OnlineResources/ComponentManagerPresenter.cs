/*
 * Drives the component manager's detail pane. It owns an online page and a library page, each
 * built around its own presenter, and turns whatever component either presenter reports as
 * selected into a detail view model for that component's kind. Selection events from both
 * presenters reach one handler, which records the description file name, dispatches on the
 * component's Type to a builder, and then publishes the new SelectedComponentType. Each builder
 * flattens metadata into display strings prefixed by localized resource labels, maps pins into pin
 * view models and replaces one of four view model properties, raising change notifications a bound
 * view can follow.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using MVP;
using Jalmenex.DeviceTemplates.DomainLayer;
using Jalmenex.ExternalInterfaces;
using Jalmenex.General;
using Jalmenex.General.Interfaces;
using Jalmenex.InterfaceRs485.InfrastructureLayer.Adapters;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.PresentationLayer.Views;
using ProgramRelayFBD.DomainLayer.Behaviors.DataGridBehaviors;
using ProgramRelayFBD.DomainLayer.Entities.Elements;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.Macroes;
using ProgramRelayFBD.DomainLayer.OnlineResources.ExternalComponents;
using ProgramRelayFBD.DomainLayer.OnlineResources.ST;
using ProgramRelayFBD.DomainLayer.ST;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineResources
{
	public class ComponentManagerPresenter : BaseViewModel
	{
		private readonly OnlineComponentManagerPresenter _onlinePresenter;
		private readonly ComponentLibraryPresenter _libraryPresenter;

		private readonly OnlineComponentManagerPage _onlinePage;
		private readonly ComponentManagerLibraryPage _libraryPage;

		/// <summary>
		/// Name of the description file from the most recent selection event; it is updated even
		/// when that event carries no component.
		/// </summary>
		private string _descriptionFileName;

		private DeviceTemplateMetaDataViewModel _deviceMetaDataViewModel;
		private MacroMetaDataViewModel _macroMetaDataViewModel;
		private StComponentMetaDataViewModel _stComponentMetaDataViewModel;
		private VisualizationStyleMetaDataViewModel _visualizationStyleMetaDataViewModel;

		/// <summary>
		/// Tells the view which of the four detail view models to show; it is set after the
		/// matching model has been rebuilt.
		/// </summary>
		private ComponentTypesEnum _selectedComponentType;

		public DeviceTemplateMetaDataViewModel DeviceMetaDataViewModel
		{
			get { return _deviceMetaDataViewModel; }
			set
			{
				_deviceMetaDataViewModel = value;
				OnPropertyChanged(nameof(DeviceMetaDataViewModel));
			}
		}

		public MacroMetaDataViewModel MacroMetaDataViewModel
		{
			get { return _macroMetaDataViewModel; }
			set
			{
				_macroMetaDataViewModel = value;
				OnPropertyChanged(nameof(MacroMetaDataViewModel));
			}
		}

		public StComponentMetaDataViewModel StComponentMetaDataViewModel
		{
			get { return _stComponentMetaDataViewModel; }
			set
			{
				_stComponentMetaDataViewModel = value;
				OnPropertyChanged(nameof(StComponentMetaDataViewModel));
			}
		}

		public VisualizationStyleMetaDataViewModel VisualizationStyleMetaDataViewModel
		{
			get { return _visualizationStyleMetaDataViewModel; }
			set
			{
				_visualizationStyleMetaDataViewModel = value;
				OnPropertyChanged(nameof(VisualizationStyleMetaDataViewModel));
			}
		}

		public ComponentTypesEnum SelectedComponentType
		{
			get
			{
				return _selectedComponentType;
			}
			set
			{
				_selectedComponentType = value;
				OnPropertyChanged(nameof(SelectedComponentType));
			}
		}

		public string DescriptionFileName
		{
			get { return _descriptionFileName; }
			private set
			{
				// The comparison ignores case, so a name differing only in letter case leaves the
				// stored value unchanged and raises no notification; two nulls also count as
				// equal.
				if (string.Equals(_descriptionFileName, value, StringComparison.CurrentCultureIgnoreCase))
				{
					return;
				}
				_descriptionFileName = value;
				OnPropertyChanged(nameof(DescriptionFileName));
			}
		}

		/// <summary>
		/// The header cells are passed through to the pages unchanged, one per grid.
		/// </summary>
		public ComponentManagerPresenter(OnlineComponentManagerPresenter onlinePresenter,
		 DataGridViewColumnHeaderCell onlinePresenterHeaderCell,
		 ComponentLibraryPresenter libraryPresenter,
		 DataGridViewColumnHeaderCell libraryPresenterHeaderCell)
		{
			// Each page receives its own ComponentDataGridBehaviour instance, because a new one is
			// created before the library page is built.
			var gridBehaviours = new ComponentDataGridBehaviour();
			_onlinePresenter = onlinePresenter;
			_onlinePage = new OnlineComponentManagerPage(_onlinePresenter, onlinePresenterHeaderCell, gridBehaviours);
			// Both presenters subscribe the same handler, so the detail pane shows whichever
			// component was selected most recently in either grid.
			_onlinePresenter.MetaDataSelectedEvent += OnMetaDataSelectedEvent;

			gridBehaviours = new ComponentDataGridBehaviour();
			_libraryPresenter = libraryPresenter;
			_libraryPage = new ComponentManagerLibraryPage(_libraryPresenter, libraryPresenterHeaderCell, gridBehaviours);
			_libraryPresenter.MetaDataSelectedEvent += OnMetaDataSelectedEvent;

			// Empty view models are created up front so the four properties hold a value before
			// any selection arrives.
			_deviceMetaDataViewModel = new DeviceTemplateMetaDataViewModel();
			_macroMetaDataViewModel = new MacroMetaDataViewModel();
			_stComponentMetaDataViewModel = new StComponentMetaDataViewModel();
			_visualizationStyleMetaDataViewModel = new VisualizationStyleMetaDataViewModel();
		}

		/// <summary>
		/// The version argument is passed on to every builder except the device template one, which
		/// shows no version data.
		/// </summary>
		private void OnMetaDataSelectedEvent(object sender, IComponentDescription selectedComponentMetaData, string descriptionFileName, string version)
		{
			// The file name is stored before the null check, so a cleared selection still updates
			// DescriptionFileName while leaving the last detail view models in place.
			DescriptionFileName = descriptionFileName;
			if (selectedComponentMetaData == null) return;

			// Each case casts with "as" to the metadata class expected for that Type. A Type with
			// no case leaves every view model unchanged but still reaches the type update below.
			switch (selectedComponentMetaData.Type)
			{
				case ComponentTypesEnum.DeviceTemplate:
					CreateDeviceTemplateViewModel(selectedComponentMetaData as DeviceMetaData);
					break;
				case ComponentTypesEnum.BlockOfLogic:
					CreateMacroMetaDataViewModel(selectedComponentMetaData as MacroMetaData, version);
					break;
				case ComponentTypesEnum.Function:
					CreateStComponentViewModel(selectedComponentMetaData as FunctionMetaData, version);
					break;
				case ComponentTypesEnum.FunctionBlock:
					CreateStComponentViewModel(selectedComponentMetaData as FunctionBlockMetaData, version);
					break;
				case ComponentTypesEnum.VisualizationStyle:
					CreateVisualizationStyleMetaDataViewModel(selectedComponentMetaData as ExternalComponentMetaData, version);
					break;
			}

			// The type is published only after the builder has replaced its view model, so a
			// listener switching views on this notification finds the new content already set; an
			// unchanged type raises no extra notification.
			if (SelectedComponentType != selectedComponentMetaData.Type)
			{
				SelectedComponentType = selectedComponentMetaData.Type;
			}
		}

		/// <summary>
		/// Builds the device template detail from its variables. Unlike the other builders it has
		/// no author, group, access or version lines.
		/// </summary>
		private void CreateDeviceTemplateViewModel(DeviceMetaData component)
		{
			// Each variable becomes one pin carrying its name, comment, data type and register
			// value.
			var pins = component.Variables.Select(c => new DevicePinViewModel()
			{
				Name = c.VariableName,
				Description = c.Comment,
				Type = c.VariableDataType,
				RegisterAdress = c.VariableRegister
			}).ToList();

			// A default creation date, such as DateTime.MinValue, is shown as the localized
			// "unknown" text; the modification date has no such check.
			var creationDataText = component.CreationDateTime != default
				? component.CreationDateTime.ToLongDateString()
				: Properties.Resources.CreationDateIsUnknown;

			// The header joins description and name with a single space, so with both null it is
			// just " ".
			var viewModel = new DeviceTemplateMetaDataViewModel
			{
				HeaderText = (component.Description ?? string.Empty) + " " + (component.Name ?? string.Empty),
				Image = component.Image,
				CreationData = $"{Properties.Resources.CreationDate}: {creationDataText}",
				ModificationData = $"{Properties.Resources.ModificationDate}: {component.ModificationDateTime.ToLongDateString()}",
				Pins = pins
			};

			DeviceMetaDataViewModel = viewModel;
		}

		/// <summary>
		/// Builds the logic block detail, including access state and the version caption and flag
		/// derived from the version argument.
		/// </summary>
		private void CreateMacroMetaDataViewModel(MacroMetaData component, string version)
		{
			var pinsInputs = component.Inputs.Select(c =>
			{
				// For an array input the pin shows the element type and the block's own ranges;
				// for a plain input the type is InputType and the ranges are an empty array.
				var arrayInput = c as MacroMetaDataArrayInput;

				return new ComponentPinViewModel
				{
					Name = c.InputName,
					Description = c.Description.ToString(),
					Type = arrayInput?.ElementType ?? c.InputType,
					ArrayRanges = arrayInput?.Ranges ?? Array.Empty<Jalmenex.ProgrammableRelay.ArrayRange> ()
				};
			}).ToList();

			var pinsOutputs = component.Outputs.Select(c =>
			{
				var arrayOutput = c as MacroMetaDataArrayOutput;

				return new ComponentPinViewModel
				{
					Name = c.OutputName,
					Description = c.Description.ToString(),
					Type = arrayOutput?.ElementType ?? c.OutputType,
					ArrayRanges = arrayOutput?.Ranges ?? Array.Empty<Jalmenex.ProgrammableRelay.ArrayRange>()
				};
			}).ToList();

			// As in the other builders, a default creation date shows the localized "unknown"
			// text instead of the minimum date.
			MacroMetaDataViewModel = new MacroMetaDataViewModel
			{
				HeaderText = (component.Description ?? string.Empty) + " " + (component.Name ?? string.Empty),
				Image = component.Image,
				CreationData = Properties.Resources.CreationDate + ": " + (component.CreationDateTime != default ? component.CreationDateTime.ToLongDateString() : Properties.Resources.CreationDateIsUnknown),
				ModificationData = Properties.Resources.ModificationDate + ": " + component.ModificationDateTime.ToLongDateString(),
				Author = Properties.Resources.String354 + ": " + (component.Author ?? string.Empty),
				Group = Properties.Resources.Group + ": " + (component.GroupName ?? string.Empty),
				Access = Properties.Resources.Access + ": " + (component.Password ? Properties.Resources.HasPassword : Properties.Resources.PasswordFree),
				VersionInfo = CreateVersionInfo(version),
				Inputs = pinsInputs,
				Outputs = pinsOutputs,
				IsComponentOfRequiredVersion = string.IsNullOrEmpty(version) || NativeMethods.ApplicationVersion >= Version.Parse(version)
			};
		}

		/// <summary>
		/// Fills StComponentMetaDataViewModel for a function, whose metadata has a single optional
		/// output.
		/// </summary>
		private void CreateStComponentViewModel(FunctionMetaData component, string version)
		{
			// Each range is rebuilt as a new Jalmenex.ProgrammableRelay.ArrayRange from its start and
			// end indices, so the pin does not hold the metadata's own range objects.
			var pinsInputs = component.Inputs.Select(c =>
				new ComponentPinViewModel
				{
					Name = c.Name,
					Description = c.Description,
					Type = c.Type,
					ArrayRanges = c.ArrayRanges
						.Select(arrayRange => new Jalmenex.ProgrammableRelay.ArrayRange(arrayRange.StartIndex, arrayRange.EndIndex))
						.ToList(),
				}).ToList();

			// A function without an output yields an empty output list rather than null.
			var pinsOutputs = new List<ComponentPinViewModel>();
			if (component.Output != null)
			{
				pinsOutputs.Add(
					new ComponentPinViewModel
					{
						Name = component.Output.Name,
						Description = component.Output.Description,
						Type = component.Output.Type,
						ArrayRanges = component.Output.ArrayRanges
							.Select(arrayRange => new Jalmenex.ProgrammableRelay.ArrayRange(arrayRange.StartIndex, arrayRange.EndIndex))
							.ToList(),
					});
			}

			// The unknown-date fallback works the same way as in the device template builder.
			var creationDataText = component.CreationDateTime != default
			? component.CreationDateTime.ToLongDateString()
			: Properties.Resources.CreationDateIsUnknown;

			// IsComponentOfRequiredVersion is true when no version is given; otherwise it compares
			// against the running application version, so a component marked "2.5" under
			// application version 2.3 is flagged false.
			var viewModel = new StComponentMetaDataViewModel
			{
				HeaderText = (component.Description ?? string.Empty) + " " + (component.Name ?? string.Empty),
				Image = component.Image,
				CreationData = $"{Properties.Resources.CreationDate}: {creationDataText}",
				ModificationData = $"{Properties.Resources.ModificationDate}: {component.ModificationDateTime.ToLongDateString()}",
				Author = $"{Properties.Resources.String354}: {component.Author ?? string.Empty}",
				Group = $"{Properties.Resources.Group}: {component.GroupName ?? string.Empty}",
				HasPassword = $"{Properties.Resources.Access}: {(component.HasPassword ? Properties.Resources.HasPassword : Properties.Resources.PasswordFree)}",
				VersionInfo = CreateVersionInfo(version),
				Inputs = pinsInputs,
				Outputs = pinsOutputs,
				IsComponentOfRequiredVersion = string.IsNullOrEmpty(version) || NativeMethods.ApplicationVersion >= Version.Parse(version)
			};

			StComponentMetaDataViewModel = viewModel;
		}

		/// <summary>
		/// Overload for function blocks: identical to the function builder except that all outputs
		/// are mapped, like the inputs, with their ranges rebuilt.
		/// </summary>
		private void CreateStComponentViewModel(FunctionBlockMetaData component, string version)
		{
			var pinsInputs = component.Inputs.Select(c =>
				new ComponentPinViewModel
				{
					Name = c.Name,
					Description = c.Description,
					Type = c.Type,
					ArrayRanges = c.ArrayRanges
						.Select(arrayRange => new Jalmenex.ProgrammableRelay.ArrayRange(arrayRange.StartIndex, arrayRange.EndIndex))
						.ToList(),
				}).ToList();

			var pinsOutputs = component.Outputs.Select(c =>
				new ComponentPinViewModel
				{
					Name = c.Name,
					Description = c.Description,
					Type = c.Type,
					ArrayRanges = c.ArrayRanges
						.Select(arrayRange => new Jalmenex.ProgrammableRelay.ArrayRange(arrayRange.StartIndex, arrayRange.EndIndex))
						.ToList(),
				}).ToList();

			var creationDataText = component.CreationDateTime != default
				? component.CreationDateTime.ToLongDateString()
				: Properties.Resources.CreationDateIsUnknown;

			var viewModel = new StComponentMetaDataViewModel
			{
				HeaderText = (component.Description ?? string.Empty) + " " + (component.Name ?? string.Empty),
				Image = component.Image,
				CreationData = $"{Properties.Resources.CreationDate}: {creationDataText}",
				ModificationData = $"{Properties.Resources.ModificationDate}: {component.ModificationDateTime.ToLongDateString()}",
				Author = $"{Properties.Resources.String354}: {component.Author ?? string.Empty}",
				Group = $"{Properties.Resources.Group}: {component.GroupName ?? string.Empty}",
				HasPassword = $"{Properties.Resources.Access}: {(component.HasPassword ? Properties.Resources.HasPassword : Properties.Resources.PasswordFree)}",
				VersionInfo = CreateVersionInfo(version),
				Inputs = pinsInputs,
				Outputs = pinsOutputs,
				IsComponentOfRequiredVersion = string.IsNullOrEmpty(version) || NativeMethods.ApplicationVersion >= Version.Parse(version)
			};

			StComponentMetaDataViewModel = viewModel;
		}

		/// <summary>
		/// Builds the visualization style detail; it has no pins, and name and description go into
		/// separate fields instead of a joined header.
		/// </summary>
		private void CreateVisualizationStyleMetaDataViewModel(ExternalComponentMetaData component, string version)
		{
			var creationDataText = component.CreationDateTime != default
				? component.CreationDateTime.ToLongDateString()
				: Properties.Resources.CreationDateIsUnknown;

			var viewModel = new VisualizationStyleMetaDataViewModel
			{
				HeaderText = component.Name ?? string.Empty,
				Description = component.Description ?? string.Empty,
				Image = component.Image,
				CreationData = $"{Properties.Resources.CreationDate}: {creationDataText}",
				ModificationData = $"{Properties.Resources.ModificationDate}: {component.ModificationDateTime.ToLongDateString()}",
				Author = $"{Properties.Resources.String354}: {component.Author ?? string.Empty}",
				Group = $"{Properties.Resources.Group}: {component.GroupName ?? string.Empty}",
				VersionInfo = CreateVersionInfo(version),
				IsComponentOfRequiredVersion = string.IsNullOrEmpty(version) || NativeMethods.ApplicationVersion >= Version.Parse(version)
			};

			VisualizationStyleMetaDataViewModel = viewModel;
		}

		/// <summary>
		/// Returns the localized "supported version" caption for versions above 2.0, otherwise an
		/// empty string. For example null or "2.0" gives "", while "2.5" formats the
		/// ComponentSupportedVersion resource with "2.5". Version.Parse throws on text it cannot
		/// read, and that exception leaves the selection handler.
		/// </summary>
		private static string CreateVersionInfo(string version)
		{
			// The short-circuit means Version.Parse is only reached for a non-empty string.
			return string.IsNullOrEmpty(version) || Version.Parse(version) <= Version.Parse("2.0")
				? string.Empty
				: string.Format(Properties.Resources.ComponentSupportedVersion, version);
		}

		/// <summary>
		/// Returns the online page first and the library page second; each call makes a new array
		/// but holds the same two page instances created in the constructor.
		/// </summary>
		public Control[] GetLibraryTabs()
		{
			return new Control[] { _onlinePage, _libraryPage };
		}
	}
}
