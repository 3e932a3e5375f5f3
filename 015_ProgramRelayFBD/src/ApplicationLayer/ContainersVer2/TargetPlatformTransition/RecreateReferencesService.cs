/*
 * Retargets variable references that point at parameters inside containers, so that they point at
 * the matching parameters on another platform's containers. A matching repository holds groups of
 * parameters that count as equivalent. A reference is placed in a group by its parameter id and by
 * the id of its source container, which is resolved through the source repositories. The
 * counterpart from the same group is resolved through the target repositories.
 * SelectRecreatedReferences only filters the references. RecreateReferencesByContainers replaces
 * the references on their bound variables, then calls CancelUpdateProgram on the user-program
 * service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Jalmenex.DeviceContainersVer2;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Containers;
using Jalmenex.ProgrammableRelay.ContainersVer2;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Exceptions;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References;
using ProgramRelayFBD.DomainLayer.ContainersVer2.TargetPlatformTransition;
using ProgramRelayFBD.DomainLayer.ContainersVer2.ValueObjects;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.TargetPlatformTransition
{
	public class RecreateReferencesService : IRecreateReferencesService
	{
		private const string ParameterIdPropertyName = "M0x0d";
		private const string ParameterAccessPropertyName = "M0x00";

		private readonly IVariableManager _variableManager;
		private readonly IContainerTemplateRepository _sourceContainerTemplateRepository;
		private readonly IDeviceDescriptionRepository _sourceDeviceDescriptionRepository;
		private readonly IContainerTemplateRepository _targetContainerTemplateRepository;
		private readonly IDeviceDescriptionRepository _targetDeviceDescriptionRepository;
		private readonly IProjectSettingsModelRepository _projectSettingsModelRepository;
		private readonly IParametersFromContainersMatchingRepository _parametersMatchingRepository;
		private readonly IGenerateContainerNameService _generateContainerNameService;
		private readonly IGenerateContainerParameterPathService _generateContainerParameterPathService;
		private readonly IUpdateUserProgramService _updateUserProgramService;

		public RecreateReferencesService(
			IVariableManager variableManager,
			IContainerTemplateRepository sourceContainerTemplateRepository,
			IDeviceDescriptionRepository sourceDeviceDescriptionRepository,
			IContainerTemplateRepository targetContainerTemplateRepository,
			IDeviceDescriptionRepository targetDeviceDescriptionRepository,
			IProjectSettingsModelRepository projectSettingsModelRepository,
			IParametersFromContainersMatchingRepository parametersMatchingRepository,
			IGenerateContainerNameService generateContainerNameService,
			IGenerateContainerParameterPathService generateContainerParameterPathService,
			IUpdateUserProgramService updateUserProgramService)
		{
			_variableManager = variableManager ?? throw new ArgumentNullException(nameof(variableManager));
			_sourceContainerTemplateRepository = sourceContainerTemplateRepository ?? throw new ArgumentNullException(nameof(sourceContainerTemplateRepository));
			_sourceDeviceDescriptionRepository = sourceDeviceDescriptionRepository ?? throw new ArgumentNullException(nameof(sourceDeviceDescriptionRepository));
			_targetContainerTemplateRepository = targetContainerTemplateRepository ?? throw new ArgumentNullException(nameof(targetContainerTemplateRepository));
			_targetDeviceDescriptionRepository = targetDeviceDescriptionRepository ?? throw new ArgumentNullException(nameof(targetDeviceDescriptionRepository));
			_projectSettingsModelRepository = projectSettingsModelRepository ?? throw new ArgumentNullException(nameof(projectSettingsModelRepository));
			_parametersMatchingRepository = parametersMatchingRepository ?? throw new ArgumentNullException(nameof(parametersMatchingRepository));
			_generateContainerNameService = generateContainerNameService ?? throw new ArgumentNullException(nameof(generateContainerNameService));
			_generateContainerParameterPathService = generateContainerParameterPathService ?? throw new ArgumentNullException(nameof(generateContainerParameterPathService));
			_updateUserProgramService = updateUserProgramService ?? throw new ArgumentNullException(nameof(updateUserProgramService));
		}

		/// <summary>
		/// Lazy iterator: the matching list loads on first enumeration, not when the method is
		/// called. A reference is yielded only when its counterpart container is in
		/// containersDescriptions, that container loads from the target repositories, and it holds
		/// a parameter with the counterpart id whose access flags lack the bit with value 4.
		/// </summary>
		public IEnumerable<VariableReferenceFromContainer> SelectRecreatedReferences(
			IEnumerable<VariableReferenceFromContainer> references, IReadOnlyList<ContainerDescription> containersDescriptions)
		{
			var matchingList = _parametersMatchingRepository.LoadAll().ToArray();
			foreach (var reference in references)
			{
				var matchingParameter = FindMatchingParameter(reference, matchingList);
				if (matchingParameter != null)
				{
					var container = containersDescriptions.FirstOrDefault(item => item.Id == matchingParameter.ContainerId);
					var targetContainer = container == null ? null : GetContainerDescriptor(container.Name, _targetContainerTemplateRepository, _targetDeviceDescriptionRepository);
					// The search covers each section and its direct children, and compares the id
					// property as a string, so ParameterId 12 must match "12" exactly.
					var targetParameter = targetContainer?.GetAllSections().SelectMany(item => item.Children.Union(new[] { item })).FirstOrDefault(item =>
						item.GetPropertyValue(ParameterIdPropertyName) == matchingParameter.ParameterId.ToString());
					if (targetParameter != null && !IsWrittenParameter(targetParameter))
					{
						yield return reference;
					}
				}
			}
		}

		public async Task RecreateReferencesByContainers(
			IEnumerable<VariableReferenceFromContainer> references,
			IEnumerable<ContainerDescription> containersDescriptions)
		{
			// Loaded once and reused for every reference. Each reference is awaited in turn, so
			// replacements happen one after another.
			var matchingList = _parametersMatchingRepository.LoadAll().ToList();
			foreach (var reference in references)
			{
				var paramId = reference.Parameter.ParameterUniqueId;
				var containerDescriptor = GetContainerDescriptor(reference.Parameter.ContainerName, _sourceContainerTemplateRepository, _sourceDeviceDescriptionRepository);
				// If the source container is not found, the reference is skipped and the
				// remaining references are still processed.
				if (containerDescriptor == null)
				{
					continue;
				}

				await RecreateVariableReferenceByMatchingList(matchingList, paramId, containerDescriptor.Id, containersDescriptions, reference);
			}
		}

		/// <summary>
		/// Turns only ContainerDescriptionNotFoundException into null; other exceptions from the
		/// repository still propagate.
		/// </summary>
		private static ContainerDescriptor GetContainerDescriptor(string containerName, IContainerTemplateRepository containerRepo, IDeviceDescriptionRepository deviceRepo)
		{
			try
			{
				return containerRepo.LoadContainerByName(containerName, deviceRepo);
			}
			catch (ContainerDescriptionNotFoundException)
			{
			}

			return null;
		}

		/// <summary>
		/// Only the first group that holds (parameterUId, containerId) is used. If no group holds
		/// it, the reference stays unchanged. An exception thrown here also stops the caller's
		/// loop, and references already replaced stay replaced.
		/// </summary>
		private async Task RecreateVariableReferenceByMatchingList(IEnumerable<ParametersFromContainersMatching> matchingList, int parameterUId, int containerId,
			IEnumerable<ContainerDescription> containerDescriptions, VariableReferenceFromContainer currentReference)
		{
			foreach (var matchingItem in matchingList)
			{
				var matchedParameter = matchingItem.ParametersFromContainers
					.FirstOrDefault(p => p.ParameterId == parameterUId && p.ContainerId == containerId);
				if (matchedParameter != null)
				{
					// Candidates are the other members of the group. Reference identity excludes
					// only the matched entry itself, not other entries with equal ids.
					var newReference = CreateVariableReferenceFromContainer(matchingItem.ParametersFromContainers
						.Where(p => !ReferenceEquals(p, matchedParameter)), containerDescriptions, currentReference);
					if (newReference == null)
					{
						// Thrown when no other group member has a container listed in
						// containerDescriptions that the target repositories can load.
						throw new InvalidOperationException();
					}

					var descriptor = _variableManager.GetVariableDescriptor(currentReference.BindingVariableUniqueId);
					if (descriptor == null)
					{
						throw new InvalidOperationException(Resources.VariableNotFound);
					}

					// The old reference is removed before the new one is added, so the variable
					// never holds both.
					descriptor.RemoveVariableReference(currentReference);
					descriptor.AddVariableReference(newReference);

					await _updateUserProgramService.CancelUpdateProgram();

					return;
				}
			}
		}

		/// <summary>
		/// Returns a reference for the first candidate, in group order, whose container is in
		/// containerDescriptions and loads from the target repositories. The action and type size
		/// are copied from the reference being replaced.
		/// </summary>
		private VariableReferenceFromContainer CreateVariableReferenceFromContainer(
			IEnumerable<ParameterIdentifierFromContainer> paramIdsFromContainers,
			IEnumerable<ContainerDescription> containerDescriptions,
			VariableReferenceFromContainer referenceToDelete)
		{
			foreach (var parameterIdentifier in paramIdsFromContainers)
			{
				var container = containerDescriptions.FirstOrDefault(c => c.Id == parameterIdentifier.ContainerId);
				if (container != null)
				{
					var device = GetContainerDescriptor(container.Name, _targetContainerTemplateRepository, _targetDeviceDescriptionRepository);
					if (device != null)
					{
						var parameter = new ParameterThatLinkedWithVariable(ParameterPath.FromParameterLocation(new ParameterLocation(container.Name,
							parameterIdentifier.ParameterId), device, null), parameterIdentifier.ParameterId);
						// Single() throws unless the project settings hold exactly one
						// DeviceModel.
						var selectedDevice = GetDeviceOptions<DeviceModel>().Single().UniqueId;
						return new VariableReferenceFromContainer(parameter, selectedDevice, referenceToDelete.ReferenceAction,
							_generateContainerNameService, _generateContainerParameterPathService, referenceToDelete.ParameterTypeSize);
					}
				}
			}

			return null;
		}

		private IEnumerable<T> GetDeviceOptions<T>()
		{
			// Filters all model infos from the project settings down to those of type T.
			return _projectSettingsModelRepository.GetAll().GetAllModelInfos().OfType<T>();
		}

		/// <summary>
		/// Returns the first group member that is not the reference's own entry. Null when the
		/// source container does not load or no group holds the reference's parameter id and
		/// container id.
		/// </summary>
		private ParameterIdentifierFromContainer FindMatchingParameter(VariableReferenceFromContainer reference,
			IEnumerable<ParametersFromContainersMatching> matchingList)
		{
			var sourceDeviceContainer = GetContainerDescriptor(reference.Parameter.ContainerName, _sourceContainerTemplateRepository, _sourceDeviceDescriptionRepository);
			// The group is chosen by parameter id together with the source container id.
			var matching = sourceDeviceContainer == null ? null : matchingList.FirstOrDefault(item =>
				item.ParametersFromContainers.Any(parameter => parameter.ParameterId == reference.Parameter.ParameterUniqueId && parameter.ContainerId == sourceDeviceContainer.Id));
			if (matching == null || sourceDeviceContainer == null)
			{
				return null;
			}

			var originalParameter = matching.ParametersFromContainers.FirstOrDefault(item =>
				item.ParameterId == reference.Parameter.ParameterUniqueId && item.ContainerId == sourceDeviceContainer.Id);
			return matching.ParametersFromContainers.FirstOrDefault(item => !ReferenceEquals(item, originalParameter));
		}

		/// <summary>
		/// The access property is parsed as an integer. A missing or non-numeric value gives false.
		/// For example, "6" gives true because 6 &amp; 4 = 4, and "3" gives false because 3 &amp; 4
		/// = 0.
		/// </summary>
		internal static bool IsWrittenParameter(DescriptionItem descriptor)
		{
			var access = descriptor.GetPropertyValue(ParameterAccessPropertyName);
			if (access == null)
			{
				return false;
			}

			return int.TryParse(access, out var accessFlags) && (accessFlags & 4) != 0;
		}
	}
}
