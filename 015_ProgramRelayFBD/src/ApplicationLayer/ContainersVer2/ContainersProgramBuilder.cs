/*
 * Builds the link table that wires a logic container to other device containers. The constructor
 * loads the link description items once, keeps their single "LINKS" node, and every Build method
 * adds entries to that shared node through SetLinkValue or SetLinkValueAsShadowClone, so links
 * from successive calls accumulate in memory. Links come from three sources: a repository of
 * per-variable links, input and output parameter locations matched to logic nodes by DESCRIPTOR
 * name, and additional variables grouped by their runtime type. SaveLinkerDescriptionItems writes
 * the whole loaded list back and is the only step that persists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Jalmenex.DeviceContainersVer2;
using Jalmenex.DeviceContainersVer2.ValueObjects;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.ContainersVer2;
using Jalmenex.ProgrammableRelay.Helper;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Linker;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References.Master;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications;
using ProgramRelayFBD.DomainLayer.VariableDescriptors.VariableReferences.Specifications;
using Jalmenex.General;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.Helper;
using IVariableInfoRepository = ProgramRelayFBD.DomainLayer.ContainersVer2.IVariableInfoRepository;
using DomainTemplates.Specifications;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
	public sealed class ContainersProgramBuilder : IProgramBuilder
	{
		/// <summary>
		/// int.MaxValue is 2147483647, so integer division by two gives 1073741823 and adding one
		/// gives 1073741824 (2^30); the maximum lies exactly 1,000,000 above it.
		/// </summary>
		internal const int MinUniqueParameterId = int.MaxValue / 2 + 1; //1 073 741 824
		internal const int MaxUniqueParameterId = int.MaxValue / 2 + 1 + 1_000_000; //1 074 741 824
		
		#region Fields & Properties

		/// <summary>
		/// Snapshot taken in the constructor. _linksNode is looked up in it, and
		/// SaveLinkerDescriptionItems writes this same list object back.
		/// </summary>
		private readonly List<Jalmenex.DeviceContainersVer2.DescriptionItem> _linkDescriptors;
		private readonly IFindNodeIndexService _findNodeIndexService;
		private readonly IFindNodeValueService _findNodeValueService;
		private readonly BuildInputOutputNodesService _buildInputOutputNodesService;
		private readonly Jalmenex.DeviceContainersVer2.DescriptionItem _linksNode;
		private readonly GenerateVariableNameService _generateVariableNameService;
		private readonly IContainerRepository _containerRepository;
		private readonly IUpdateNodeThatDescribeVariableService _parameterTypeRepository;
		private readonly ILinkLogicContainerService _linkContainerWithLogicService;
		private readonly FindContainerParameterLocationService _parameterLocationService;
		private readonly ILinkerDescriptionItemRepository _linkerRepository;
		/// <summary>
		/// One instance serves every call to BuildLogicContainerDescriptorAsync, where it is handed
		/// to both per-call services it creates.
		/// </summary>
		private readonly UniqueIdManager _uniqueParameterIdManager;
		private readonly IMasterContainerNodeRepository _masterContainerNodeRepository;
		private readonly IMappingParameterRepository _mappingParameterRepository;
		private readonly IVariableInfoRepository _compilingVariableRepo;
		private readonly IDeviceDescriptionRepository _deviceDescriptionRepository;
		private readonly IVariableUniqueIdModificatorRepository _variableUniqueIdModificatorRepository;
		#endregion //Fields & Properties

		public ContainersProgramBuilder(ILinkerDescriptionItemRepository linkerRepository,
				IFindNodeIndexService findNodeIndexService,
				FindContainerParameterLocationService parameterLocationService,
				IContainerRepository containerRepository,
				IUpdateNodeThatDescribeVariableService parameterTypeRepository,
				ILinkLogicContainerService linkContainerWithLogicService,
				UniqueIdManager uniqueParameterIdManager,
				IMasterContainerNodeRepository masterContainerNodeRepository,
				IMappingParameterRepository mappingParameterRepository,
				IVariableInfoRepository compilingVariableRepo,
				IStringIndexRepository stringIndexRepository, 
				IFindNodeValueService findNodeValueService,
				IDeviceDescriptionRepository deviceDescriptionRepository,
				IVariableUniqueIdModificatorRepository variableUniqueIdModificatorRepository)
		{
			_linkerRepository = linkerRepository;
			_parameterLocationService = parameterLocationService;
			_containerRepository = containerRepository;
			_parameterTypeRepository = parameterTypeRepository;
			_linkContainerWithLogicService = linkContainerWithLogicService;
			// Loaded eagerly, so later changes in the linker repository are not seen by this
			// builder instance.
			_linkDescriptors = _linkerRepository.LoadLinkDescriptionItems().ToList();
			_findNodeIndexService = findNodeIndexService;
			_findNodeValueService = findNodeValueService;
			_deviceDescriptionRepository = deviceDescriptionRepository;
			// Only this dependency and the next two marked ones get a null guard; the other
			// arguments are stored exactly as passed.
			_variableUniqueIdModificatorRepository = variableUniqueIdModificatorRepository ?? throw new ArgumentNullException(nameof(variableUniqueIdModificatorRepository));
			_uniqueParameterIdManager = uniqueParameterIdManager ?? throw new ArgumentNullException(nameof(uniqueParameterIdManager));
			_masterContainerNodeRepository = masterContainerNodeRepository;
			_mappingParameterRepository = mappingParameterRepository ?? throw new ArgumentNullException(nameof(mappingParameterRepository));
			_compilingVariableRepo = compilingVariableRepo;

			// Created once per builder and reused by every BuildLogicContainerDescriptorAsync
			// call.
			_buildInputOutputNodesService = new BuildInputOutputNodesService(stringIndexRepository);

			// SingleOrDefault throws when more than one LINKS node exists, and the null-coalesce
			// throws when there is none, so construction only succeeds with exactly one LINKS
			// node.
			_linksNode = _linkDescriptors.GetNodes("LINKS").SingleOrDefault() ?? throw new InvalidOperationException();

			// No guard here: when no CONTAINERS node exists, a null item is passed on to
			// ContainersSection.
			_generateVariableNameService = new GenerateVariableNameService(new ContainersSection(_linkDescriptors.GetNodes("CONTAINERS").SingleOrDefault()));
		}

		/// <summary>
		/// Runs synchronously and returns nothing. New parameter-descriptor and node-catalog
		/// services are made on each call, and the catalog service's value manager is seeded from
		/// this logic container's Id.
		/// </summary>
		public void BuildLogicContainerDescriptorAsync(ProgramCode program, ContainersVer2Compiler compiler, ContainerDescriptor logicContainerDescriptor, IParameterDescriptorRepository parameterDescriptorRepo)
		{
			var buildLogicParameterDescriptorsService = new BuildLogicParameterDescriptorsService(_uniqueParameterIdManager, _parameterTypeRepository, _variableUniqueIdModificatorRepository, parameterDescriptorRepo);
			var generateNodeCatalogsService = new GenerateNodeCatalogsService(_mappingParameterRepository, _compilingVariableRepo, UniquePropertyNodeFullValueManager.FromContainerId(logicContainerDescriptor.Id), _uniqueParameterIdManager);

			_buildInputOutputNodesService.BuildFromContainerDescription(
					logicContainerDescriptor,
					_compilingVariableRepo,
					buildLogicParameterDescriptorsService,
					program,
					compiler,
					parameterDescriptorRepo,
					_mappingParameterRepository,
					generateNodeCatalogsService);
		}

		/// <summary>
		/// Each repository link becomes (variable unique id, logic-container node, other point)
		/// through CreateLink. The variable is then classified into bit flags, and exactly one flag
		/// must be set. For example, Output alone gives 1 and a plain link, Input alone gives 2 and
		/// a shadow-clone link, and Master alone gives 4. A variable matching both the input and
		/// master specifications gives 6, and one matching none gives 0; both fall to the default
		/// case and throw.
		/// </summary>
		public void BuildAllLogicContainerLinks(LogicContainerLinksRepository repository, ContainerDescriptor logicContainerDescriptor)
		{
			// Select is lazy, so CreateLink runs inside the loop. A bad link therefore throws
			// after the earlier links have already been written to _linksNode.
			var links = repository.GetAllLinks().Select(linkByVariable => this.CreateLink(linkByVariable, logicContainerDescriptor));
			foreach (var (variableUId, linkPoint1, linkPoint2) in links)
			{
				// Every linked variable must be known to the compiling variable repository; an
				// unknown unique id aborts the whole build.
				var variableInfo = _compilingVariableRepo.GetByUniqueId(variableUId) ?? throw new InvalidOperationException();


				var isOutput = new AdditionalOutputOfStandardVariableSpecification();
				var isInput = new OrSpecification<BaseVariableInfo>(
					new AdditionalInputOfNetworkVariableSpecification(_mappingParameterRepository),
					new AdditionalInputOfStandardVariableSpecification());
				var isMaster = new AdditionalOutputOfNetworkVariableSpecification(_mappingParameterRepository);

				var variablesFlags =
					(isOutput.IsSatisfied(variableInfo) ? (int)SearchVariableWithFlags.Output : 0) |
					(isInput.IsSatisfied(variableInfo) ? (int)SearchVariableWithFlags.Input : 0) |
					(isMaster.IsSatisfied(variableInfo) ? (int)SearchVariableWithFlags.Master : 0);

				// Both ends are rebuilt from only the container name and node index, whatever else
				// the incoming link points carried.
				var fromLinkPoint = LinkPoint.AsContainerNodeWithIndex(linkPoint1.ContainerName, linkPoint1.NodeIndex);
				var toLinkPoint = LinkPoint.AsContainerNodeWithIndex(linkPoint2.ContainerName, linkPoint2.NodeIndex);

				switch (variablesFlags)
				{
					case (int)SearchVariableWithFlags.Output:
						_linksNode.SetLinkValue(fromLinkPoint, toLinkPoint, _generateVariableNameService);
						break;
					case (int)SearchVariableWithFlags.Input:
						_linksNode.SetLinkValueAsShadowClone(fromLinkPoint, toLinkPoint, _generateVariableNameService);
						break;
					case (int)SearchVariableWithFlags.Master:
						_linksNode.SetLinkValue(fromLinkPoint, toLinkPoint, _generateVariableNameService);
						// A master variable gets a second entry from the same source to the
						// storage parameter, in addition to the normal link.
						_linksNode.SetLinkValue(fromLinkPoint, LinkPoint.AsStorageParameter(), _generateVariableNameService);
						break;
					default:
						throw new InvalidOperationException();
				}
			}
		}

		/// <summary>
		/// Inputs are linked before outputs; both write into the same shared LINKS node.
		/// </summary>
		public void BuildLogicContainerLinksByInputOutput(ContainerDescriptor logicContainerDescriptor)
		{
			LinkInputsWithLogic(_linksNode, logicContainerDescriptor);
			LinkOutputsWithLogic(_linksNode, logicContainerDescriptor);
		}

		/// <summary>
		/// Grouping uses the exact runtime type name, so only objects whose class name equals one
		/// of the three names are picked up; any other type, including a differently named
		/// subclass, is ignored. Input, network input and output variables are processed in that
		/// order.
		/// </summary>
		public void BuildLogicContainerLinksByVariables(ProgramCode program)
		{
			var groupedVariables = _compilingVariableRepo.GetAdditionalVariables()
									.GroupBy(item => item.GetType().Name).ToList();

			var additionalInputVariables = groupedVariables
					.Where(item => item.Key == nameof(AdditionalInputVariable))
					.SelectMany(item => item)
					.Cast<AdditionalInputVariable>()
					.ToList();
			var additionalNetworkInputVariables = groupedVariables
					.Where(item => item.Key == nameof(AdditionalNetworkInputVariable))
					.SelectMany(item => item).
					Cast<AdditionalNetworkInputVariable>().
					ToList();
			var additionalOutputVariables = groupedVariables
					.Where(item => item.Key == nameof(AdditionalOutputVariable))
					.SelectMany(item => item).
					Cast<AdditionalOutputVariable>()
					.ToList();

			BuildByAdditionalInputVariables(additionalInputVariables, _compilingVariableRepo, program);
			BuildByAdditionalNetworkInputVariables(additionalNetworkInputVariables, _compilingVariableRepo, program);
			BuildByAdditionalOutputVariables(additionalOutputVariables, _compilingVariableRepo, program);
		}

		/// <summary>
		/// The save runs on a thread-pool task. A missing file template surfaces as
		/// InvalidOperationException with a resource message, and any other exception passes
		/// through the task unchanged.
		/// </summary>
		public Task SaveLinkerDescriptionItems()
		{
			return Task.Run(() =>
				{
					try
					{
						_linkerRepository.SaveLinkDescriptionItems(_linkDescriptors);
					}
					catch (FileTemplateNotCreatedException ex)
					{
						throw new InvalidOperationException(Properties.Resources.LinkFileTemplateNotCreated, ex);
					}
				}
			);
		}

		public void UpdateLinksNode(IUpdateLinkNodesService updateLinkNodesService, IEnumerable<ContainersVer2System> deviceFamilies)
		{
			// The update service receives the whole descriptor list together with the container
			// repository.
			updateLinkNodesService.Update(_linkDescriptors, _containerRepository);
		}

		#region Private Methods

		/// <summary>
		/// Locations without a container name are dropped. For each remaining input, the source is
		/// the parameter's node in the template container resolved from the location's container
		/// name. It is linked to the matching logic node only when one is found, but it is linked
		/// to the storage parameter in every case.
		/// </summary>
		private void LinkInputsWithLogic(Jalmenex.DeviceContainersVer2.DescriptionItem links, ContainerDescriptor logicContainerDescriptor)
		{
			var generateLogicParameterNameService = new GenerateLogicParameterNameService();
			var parameterLocations = _parameterLocationService.FindAllInputParameterLocations()
					.Where(item => !string.IsNullOrEmpty(item.ContainerName));
			foreach (var parameterLocation in parameterLocations)
			{
				// Passing the location's container name through GetTemplateContainerName gives the
				// name under which the container is loaded.
				var containerDescriptor = _containerRepository.LoadContainerByName(Jalmenex.DeviceContainersVer2.DescriptionItem.GetTemplateContainerName(parameterLocation.ContainerName));
				var nodeIndex = _findNodeIndexService.FindByParameterId(parameterLocation.ParameterId.ToString(), containerDescriptor);
				var nodeValue = _findNodeValueService.FindByNodeIndex(nodeIndex, containerDescriptor);

				var fromLinkPoint = LinkPoint.AsContainerNodeWithValueAndIndex(parameterLocation.ContainerName, nodeIndex, nodeValue);

				var searchedParameterNodeIndex = FindNodeIndexByDescriptorNodeValue(
						generateLogicParameterNameService.GetInputParameterDescriptiorName(parameterLocation),
						logicContainerDescriptor);

				// A negative index means no logic node carries the generated input DESCRIPTOR.
				if (searchedParameterNodeIndex >= 0)
				{
					var searchedParameterNodeValue = _findNodeValueService.FindByNodeIndex(searchedParameterNodeIndex, logicContainerDescriptor);

					var toLinkPoint = LinkPoint.AsContainerNodeWithValueAndIndex(logicContainerDescriptor.Name, searchedParameterNodeIndex, searchedParameterNodeValue);
					links.SetLinkValue(fromLinkPoint, toLinkPoint, _generateVariableNameService);
				}

				links.SetLinkValue(fromLinkPoint, LinkPoint.AsStorageParameter(), _generateVariableNameService);
			}
		}

		/// <summary>
		/// Same matching as for inputs, but in the opposite direction: the logic node is the source
		/// and the container parameter node is the target.
		/// </summary>
		private void LinkOutputsWithLogic(Jalmenex.DeviceContainersVer2.DescriptionItem links, ContainerDescriptor logicContainerDescriptor)
		{
			var generateLogicParameterNameService = new GenerateLogicParameterNameService();
			var parameterLocations = _parameterLocationService.FindAllOutputParameterLocations()
					.Where(item => !string.IsNullOrEmpty(item.ContainerName));
			foreach (var parameterLocation in parameterLocations)
			{
				var nodeIndex = FindNodeIndexByDescriptorNodeValue(
						generateLogicParameterNameService.GetOutputParameterDescriptiorName(parameterLocation),
						logicContainerDescriptor);
				// Unlike inputs, an output with no matching logic node gets no link at all, not
				// even the storage link.
				if (nodeIndex < 0) continue;

				var nodeValue = _findNodeValueService.FindByNodeIndex(nodeIndex, logicContainerDescriptor);
				var fromLinkPoint = LinkPoint.AsContainerNodeWithValueAndIndex(logicContainerDescriptor.Name, nodeIndex, nodeValue);

				var containerDescriptor = _containerRepository.LoadContainerByName(Jalmenex.DeviceContainersVer2.DescriptionItem.GetTemplateContainerName(parameterLocation.ContainerName));
				var parameterNodeIndex = _findNodeIndexService.FindByParameterId(parameterLocation.ParameterId.ToString(), containerDescriptor);
				var parameterNodeValue = _findNodeValueService.FindByNodeIndex(parameterNodeIndex, containerDescriptor);

				var toLinkPoint = LinkPoint.AsContainerNodeWithValueAndIndex(parameterLocation.ContainerName, parameterNodeIndex, parameterNodeValue);

				links.SetLinkValue(fromLinkPoint, toLinkPoint, _generateVariableNameService);
				// Each matched output also gets an entry from the logic node to the storage
				// parameter.
				links.SetLinkValue(fromLinkPoint, LinkPoint.AsStorageParameter(), _generateVariableNameService);
			}
		}

		/// <summary>
		/// Matching is by prefix that no further digit follows, so "DES_IN_15" does not match a node
		/// whose DESCRIPTOR starts "DES_IN_150". Nodes without a DESCRIPTOR property never match.
		/// Callers treat a negative result as not found.
		/// </summary>
		private static int FindNodeIndexByDescriptorNodeValue(string descriptorNodeValue, ContainerDescriptor containerDescriptor)
		{
			// Example: the prefix "DES_IN_15" matches "DES_IN_15" and "DES_IN_15_A", because '_'
			// is not a digit, but not "DES_IN_150". The first matching node's index is returned.
			return containerDescriptor
					.GetNodeCatalogs()
					.GetItemWithChildren()
					.FindNodeWithValueIndex(item => item.GetPropertyValue("DESCRIPTOR") is { } descriptor && descriptor.StartsWith(descriptorNodeValue)
							&& (descriptor.Length == descriptorNodeValue.Length || !char.IsDigit(descriptor[descriptorNodeValue.Length])));
		}

		/// <summary>
		/// The logic-container node is always the first point of the returned tuple; the
		/// repository's own link point becomes the second.
		/// </summary>
		private (Guid, LinkPoint, LinkPoint) CreateLink((Guid FirstValue, BaseVariable SecondValue, LinkPoint ThirdValue) linkByVariable, ContainerDescriptor logicContainerDescriptor)
		{
			// An Address of -1 is rejected before any lookup, so only placed variables can be
			// located in the logic container.
			if (linkByVariable.SecondValue.Address == -1)
				throw new ArgumentException(nameof(linkByVariable));

			var nodeIndex = _findNodeIndexService.FindByVariable(linkByVariable.SecondValue, logicContainerDescriptor);
			var fromLinkPoint = LinkPoint.AsContainerNodeWithIndex(logicContainerDescriptor.Name, nodeIndex);

			return (linkByVariable.FirstValue, fromLinkPoint, linkByVariable.ThirdValue);
		}

		/// <summary>
		/// The real variable must exist or the build throws. A missing linked variable info skips
		/// the entry, and info types other than standard or remote network throw
		/// NotSupportedException.
		/// </summary>
		private void BuildByAdditionalInputVariables(IEnumerable<AdditionalInputVariable> additionalVariables, IVariableInfoRepository linkedVariables, ProgramCode program)
		{
			foreach (var additionalVariable in additionalVariables)
			{
				var linkedVariable = additionalVariable.GetRealVariable(program) ?? throw new InvalidOperationException();
				var linkedVariableInfo = linkedVariables.GetByUniqueId(additionalVariable.LinkedVariableUId);
				if (linkedVariableInfo == null) continue;
				switch (linkedVariableInfo)
				{
					case StandardVariableInfo:
						{
							// A standard variable can have both kinds of reference; each kind is
							// handled independently, so one variable may produce both kinds of
							// link.
							var containerReferences = linkedVariableInfo.GetReferences().OfType<VariableReferenceFromContainer>().ToList();
							var networkReferences = linkedVariableInfo.GetReferences().OfType<VariableReferenceFromSlaveDevice>().ToList();

							if (containerReferences.Any())
							{
								_linkContainerWithLogicService.LinkWithSimpleContainerByStandardVariable(linkedVariable, containerReferences, _generateVariableNameService, _linksNode);
							}
							if (networkReferences.Any())
							{
								// When linking a network variable that also links to a slave variable, we should link it up to a MasterContainer
								_linkContainerWithLogicService.LinkWithOutputMasterContainer(linkedVariable, linkedVariableInfo.GetRealVariable(program), _generateVariableNameService, _linksNode, _masterContainerNodeRepository);
							}
							break;
						}
					case RemoteNetworkVariableInfo:
						{
							// A remote network variable always links to the output master
							// container, with no check of its references.
							_linkContainerWithLogicService.LinkWithOutputMasterContainer(linkedVariable, linkedVariableInfo.GetRealVariable(program), _generateVariableNameService, _linksNode, _masterContainerNodeRepository);
							break;
						}
					default:
						throw new NotSupportedException();
				};
			}
		}

		/// <summary>
		/// Entries whose linked variable info is missing are skipped, as for plain input variables.
		/// </summary>
		private void BuildByAdditionalNetworkInputVariables(IEnumerable<AdditionalNetworkInputVariable> additionalVariables, IVariableInfoRepository linkedVariables, ProgramCode program)
		{
			foreach (var additionalVariable in additionalVariables)
			{
				var linkedVariable = additionalVariable.GetRealVariable(program) ?? throw new InvalidOperationException();
				var linkedVariableInfo = linkedVariables.GetByUniqueId(additionalVariable.LinkedVariableUId);
				if (linkedVariableInfo == null) continue;
				_linkContainerWithLogicService.LinkByNetworkVariable(
						linkedVariable,
						linkedVariableInfo.GetReferences()
								.Where(item => !(item is VariableReferenceFromVisualization)),
						_generateVariableNameService,
						_linksNode);
			}
		}

		private void BuildByAdditionalOutputVariables(IEnumerable<AdditionalOutputVariable> additionalVariables, IVariableInfoRepository linkedVariables, ProgramCode program)
		{
			var nextAdditionalVariables = additionalVariables.ToList();
			// An output is linked to the input master container only when its linked info has a
			// command reference from a variable or a slave-device reference, or is a remote
			// network variable; all others are skipped.
			var spec = new OrSpecification<BaseVariableInfo>(
					new VariableWithReferenceOfTypeSpecification<VariableAsCommandReferenceFromVariable>(),
					new VariableWithReferenceOfTypeSpecification<VariableReferenceFromSlaveDevice>());
			foreach (var additionalVariable in nextAdditionalVariables)
			{
				var linkedVariable = additionalVariable.GetRealVariable(program) ?? throw new InvalidOperationException();
				var linkedVariableInfo = linkedVariables.GetByUniqueId(additionalVariable.LinkedVariableUId);
				if (!spec.IsSatisfied(linkedVariableInfo) && !(linkedVariableInfo is RemoteNetworkVariableInfo))
					continue;
				_linkContainerWithLogicService.LinkWithInputMasterContainer(linkedVariable, linkedVariableInfo.GetRealVariable(program), _generateVariableNameService, _linksNode, _masterContainerNodeRepository);
			}
		}

		/// <summary>
		/// Each value is a distinct power of two, so the flags can be OR-ed together in
		/// BuildAllLogicContainerLinks and combinations stay distinguishable.
		/// </summary>
		private enum SearchVariableWithFlags
		{
			Output = 1,
			Input = 2,
			Master = 4
		}

		#endregion //Private Methods
	}
}
