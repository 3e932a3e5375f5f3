/*
 * Loads a Containers Ver2 device family's description files and wires a relay program into them.
 * The constructor checks the family, then reads the logic, link, discrete input and discrete
 * output descriptor lists once and keeps them. BuildLogicDescriptionAsync writes a generated logic
 * description and runs the family's logic batch step. BuildLinkBetweenLogicInputsOutputs edits the
 * loaded link description so the device's first Boolean input feeds the logic input node and the
 * logic output node drives the first Boolean output. Both return the same builder so their calls
 * can be chained.
 */
using Jalmenex.DeviceContainersVer2;
using Jalmenex.DeviceContainersVer2.Services;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.ContainersVer2;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.DomainLayer.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace ProgramRelayFBD.DomainLayer.Helper
{
	public sealed class ContainersVer2ProgramBuilder : IProgramBuilder
	{
		private readonly List<DescriptionItem> _logicDescriptors;
		private readonly List<DescriptionItem> _discreteInputDescriptors;
		private readonly List<DescriptionItem> _linkDescriptors;
		private readonly List<DescriptionItem> _discreteOutputDescriptors;
		private readonly BuildingProgramService _buildingProgramService;
		private readonly DeviceDescription _deviceDescription;
		/// <summary>
		/// Allocates ids for parameters created while building the logic description, bounded by
		/// the two constants below.
		/// </summary>
		private readonly VariableIdManager _uniqueParameterIdManager;
		internal const int MinUniqueParameterId = 1073741824;
		internal const int MaxUniqueParameterId = 1074741824;

		public ContainersVer2ProgramBuilder(BuildingProgramService buildingProgramService, DeviceDescription deviceDescription)
		{
			// Only ContainersVer2System families are accepted; any other family raises
			// CompilerException, and a family without a link file raises InvalidOperationException
			// before any file is read.
			if (!(deviceDescription.DeviceFamily is ContainersVer2System deviceFamily))
			{
				throw new CompilerException();
			}
			else
			{
				if (deviceFamily.LinkFileName == null)
				{
					throw new InvalidOperationException();
				}
				_buildingProgramService = buildingProgramService;
				_deviceDescription = deviceDescription;
				_uniqueParameterIdManager = new VariableIdManager(MaxUniqueParameterId)
				{
					MinId = MinUniqueParameterId
				};
				// The logic file is loaded by its own path, whereas the link and discrete
				// container files are resolved under the family's base directory inside the logic
				// bin folder.
				_logicDescriptors = buildingProgramService.LoadDescriptionItems(deviceFamily.LogicFileName).ToList();
				var baseDirectory = Path.Combine(JalmenexLogicFolderPath.JalmenexLogicBinPath, deviceFamily.BaseDirectory);
				_discreteInputDescriptors = GetDiscreteInputDescriptors(deviceFamily, baseDirectory).ToList();
				_linkDescriptors = buildingProgramService.LoadDescriptionItems(Path.Combine(baseDirectory, deviceFamily.LinkFileName)).ToList();
				_discreteOutputDescriptors = GetDiscreteOutputDescriptors(deviceFamily, baseDirectory).ToList();
			}
		}

		/// <summary>
		/// Yields an empty sequence instead of reading a file when the family names no discrete
		/// input container.
		/// </summary>
		private IEnumerable<DescriptionItem> GetDiscreteInputDescriptors(ContainersVer2System deviceFamily, string baseDirectory)
		{
			if (string.IsNullOrEmpty(deviceFamily.DiscreteInputContainerName))
			{
				return Enumerable.Empty<DescriptionItem>();
			}
			else
			{
				return _buildingProgramService.LoadDescriptionItems(Path.Combine(baseDirectory, deviceFamily.GetDetailDescriptorFileName(deviceFamily.DiscreteInputContainerName)));
			}
		}

		/// <summary>
		/// Same as the input case: no discrete output container name means no file is read and an
		/// empty sequence is returned.
		/// </summary>
		private IEnumerable<DescriptionItem> GetDiscreteOutputDescriptors(ContainersVer2System deviceFamily, string baseDirectory)
		{
			if (string.IsNullOrEmpty(deviceFamily.DiscreteOutputContainerName))
			{
				return Enumerable.Empty<DescriptionItem>();
			}
			else
			{
				return _buildingProgramService.LoadDescriptionItems(Path.Combine(baseDirectory, deviceFamily.GetDetailDescriptorFileName(deviceFamily.DiscreteOutputContainerName)));
			}
		}

		/// <summary>
		/// Builds input/output nodes from the loaded logic descriptors, the variables and the
		/// program, serializes them to logic.exp in the logic file's directory, then runs logic.bat
		/// there with logic.all and LogicBat.log as arguments.
		/// </summary>
		internal async Task<ContainersVer2ProgramBuilder> BuildLogicDescriptionAsync(IEnumerable<BaseVariableInfo> variableDescriptors, ProgramCode program)
		{
			ICollection<DescriptionItem> newLogicDescriptors = LogicDescriptionBuilder.BuildInputOutputNodes(_logicDescriptors, variableDescriptors, program, _deviceDescription, _uniqueParameterIdManager);
			string descriptionDirectory = Path.GetDirectoryName(((ContainersVer2System)_deviceDescription.DeviceFamily).LogicFileName);
			// GetDirectoryName returns null for a root or null path; that case ends the build with
			// CompilerException.
			if (descriptionDirectory == null)
			{
				throw new CompilerException();
			}
			await _buildingProgramService.WriteDataToFileAsync(_buildingProgramService.SerializeDescription(newLogicDescriptors).ToArray(), Path.Combine(descriptionDirectory, "logic.exp")).WithAggregatedExceptions().ConfigureAwait(false);
			// Runs only after the write above has completed, because each step is awaited in turn.
			await _buildingProgramService.RunExecutableFileAsync(Path.Combine(descriptionDirectory, "logic.bat"), Path.Combine(descriptionDirectory, "logic.all"), "LogicBat.log").WithAggregatedExceptions().ConfigureAwait(false);
			return this;
		}

		/// <summary>
		/// Edits the CONTAINERS and LINKS nodes of the loaded link description in place: the
		/// "logic" container entry gets the logic container's name, then inputs and outputs are
		/// linked to it. A missing CONTAINERS or LINKS node raises CompilerException.
		/// </summary>
		internal ContainersVer2ProgramBuilder BuildLinkBetweenLogicInputsOutputs()
		{
			string logicVariableName = _logicDescriptors.GetContainerName();
			var containerDescriptionItem = _linkDescriptors.GetNodes("CONTAINERS").FirstOrDefault() ?? throw new CompilerException();
			var linkDescriptionItem = _linkDescriptors.GetNodes("LINKS").FirstOrDefault() ?? throw new CompilerException();
			containerDescriptionItem.SetPropertyValue("logic", logicVariableName);
			LinkInputsWithLogic("logic", containerDescriptionItem, linkDescriptionItem);
			LinkOutputsWithLogic("logic", containerDescriptionItem, linkDescriptionItem);
			return this;
		}

		/// <summary>
		/// Links the first Boolean device input to the logic input node, the first NODE_KAT child
		/// whose DESCRIPTOR starts with DES_IN. With no input container name nothing is written;
		/// with no Boolean device input only the "di" container entry is set.
		/// </summary>
		private void LinkInputsWithLogic(string logicVariableName, DescriptionItem containers, DescriptionItem links)
		{
			var diName = _discreteInputDescriptors.GetContainerName();
			if (diName == null)
			{
				return;
			}
			containers.SetPropertyValue("di", diName);
			var discreteInput = _deviceDescription.InputDescriptions.FirstOrDefault(item => item.PinType == VariableType.Boolean);
			if (discreteInput == null)
			{
				return;
			}
			int logicInputIndex = _logicDescriptors.GetNodes("NODE_KAT").GetItemWithChildren().FindNodeWithValueIndex(item => item.GetPropertyValue("DESCRIPTOR")?.StartsWith("DES_IN") ?? false);
			int diNodeIndex = FindDiscreteNodeIndex(_discreteInputDescriptors, discreteInput.ParameterId.ToString());
			// A negative index means no logic input node was found; the link from "di" to PARAM
			// with index -1 is written either way.
			if (logicInputIndex >= 0)
			{
				links.SetLinkValue("di", diNodeIndex, logicVariableName, logicInputIndex);
			}
			links.SetLinkValue("di", diNodeIndex, "PARAM", -1);
		}

		/// <summary>
		/// Mirrors the input linking for outputs, except that no link is written unless both a
		/// DES_OUT logic node and a Boolean device output exist.
		/// </summary>
		private void LinkOutputsWithLogic(string logicVariableName, DescriptionItem containers, DescriptionItem links)
		{
			var doName = _discreteOutputDescriptors.GetContainerName();
			if (doName == null)
			{
				return;
			}
			containers.SetPropertyValue("do", doName);
			int logicOutputIndex = _logicDescriptors.GetNodes("NODE_KAT").GetItemWithChildren().FindNodeWithValueIndex(item => item.GetPropertyValue("DESCRIPTOR")?.StartsWith("DES_OUT") ?? false);
			var discreteOutput = _deviceDescription.OutputDescriptions.FirstOrDefault(item => item.PinType == VariableType.Boolean);
			if (logicOutputIndex < 0 || discreteOutput == null)
			{
				return;
			}
			links.SetLinkValue(logicVariableName, logicOutputIndex, "do", FindDiscreteNodeIndex(_discreteOutputDescriptors, discreteOutput.ParameterId.ToString()));
			links.SetLinkValue(logicVariableName, logicOutputIndex, "PARAM", -1);
		}

		/// <summary>
		/// Maps a device parameter id to a node index in a discrete container: it finds the
		/// DESCRIPTOR whose M0x0d property equals the id exactly, then the NODE_KAT entry whose
		/// DESCRIPTOR equals that descriptor's opening attributes ignoring case. For example,
		/// parameter id 5 selects the descriptor whose M0x0d is "5". A missing DESCRIPTORS node or
		/// matching descriptor raises CompilerException.
		/// </summary>
		private static int FindDiscreteNodeIndex(IEnumerable<DescriptionItem> containerDescriptionItems, string parameterId)
		{
			var containers = containerDescriptionItems.ToList();
			var containerDescriptor = containers.GetNodes("DESCRIPTORS").FirstOrDefault() ?? throw new CompilerException();
			var descriptor = containerDescriptor.Children.GetNodes("DESCRIPTOR").FirstOrDefault(item => string.Equals(item.GetPropertyValue("M0x0d"), parameterId, StringComparison.Ordinal)) ?? throw new CompilerException();
			return containers.GetNodes("NODE_KAT").GetItemWithChildren().FindNodeWithValueIndex(item => string.Equals(item.GetPropertyValue("DESCRIPTOR"), descriptor.OpeningAttributes, StringComparison.InvariantCultureIgnoreCase));
		}

		/// <summary>
		/// Returns the stored list object itself, so edits made by
		/// BuildLinkBetweenLogicInputsOutputs are visible through it.
		/// </summary>
		public IEnumerable<DescriptionItem> GetLinkDescriptors()
		{
			return _linkDescriptors;
		}

		public IEnumerable<DescriptionItem> GetLogicDescriptors()
		{
			return _logicDescriptors;
		}

		public IEnumerable<DescriptionItem> GetDiscreteInputDescriptors()
		{
			return _discreteInputDescriptors;
		}
	}
}
