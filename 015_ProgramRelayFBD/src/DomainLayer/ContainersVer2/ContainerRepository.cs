/*
 * Keeps a per-name cache of container section lists for one main device and its extension modules,
 * loading each list from a template file on first use and writing it back on store. The
 * constructor checks that no container name appears in more than one device family. Load methods
 * register a version counter of 0 for the name and return a cloned descriptor carrying that
 * version. Store methods compare the new sections with the cached ones by MD5 of their serialized
 * form; only a real change checks the caller's version against the counter and advances it. The
 * file is then written and the cache replaced with a clone.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Exceptions;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;

using Jalmenex.DeviceContainersVer2;
using Jalmenex.DeviceContainersVer2.Services;
using Jalmenex.General;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Containers;
using Jalmenex.ProgrammableRelay.ContainersVer2;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2
{
	/// <summary>
	/// Реализует реестр контейнеров описаний прибора с поддержкой семейства ContainersVer2.
	/// </summary>
	public sealed class ContainerRepository : IContainerRepository
	{
		/// <summary>
		/// Key under which the logic container's version is tracked in _versions and under which
		/// IsContainerChanged picks the _logicContainerDescriptor cache.
		/// </summary>
		private const string LogicContainerName = "Logic";

		private readonly ContainersVer2System _mainDeviceFamily;
		/// <summary>
		/// Holds every extension family, including repeats of the same Dev; lookups take the first
		/// family that defines a name.
		/// </summary>
		private readonly List<ContainersVer2System> _extensionModuleFamilies;
		private readonly IDescriptionItemRepository _descriptionItemRepository;

		/// <summary>
		/// Cached section lists keyed by container name; callers only ever receive clones of these
		/// lists.
		/// </summary>
		private readonly Dictionary<string, IList<DescriptionItem>> _containers;
		private IList<DescriptionItem> _logicContainerDescriptor;
		/// <summary>
		/// Version counter per container name; it is set to 0 on the first load and increases by
		/// one on each changed store whose version matches.
		/// </summary>
		private readonly Dictionary<string, uint> _versions;

		/// <summary>
		/// Создает новый экземпляр класса <see cref="ContainerRepository" />.
		/// </summary>
		/// <param name="mainDevice"> Описание устройства, с которым работает конфигуратор. </param>
		/// <param name="extensionModules"> Описания устройств, которые являются расширениями для устройства, с которым работает конфигуратор. </param>
		/// <param name="descriptionItemRepository"> Репозиторий секций, из которых состоит контейнер. </param>
		public ContainerRepository(
			DeviceDescription mainDevice,
			IEnumerable<DeviceDescription> extensionModules,
			IDescriptionItemRepository descriptionItemRepository)
		{
			// `as` gives null when the family is not a ContainersVer2System, so that case also
			// throws ArgumentNullException naming mainDevice.
			_mainDeviceFamily = (mainDevice.DeviceFamily as ContainersVer2System) ??
			throw new ArgumentNullException(nameof(mainDevice));
			// Materialized because it is enumerated twice. For the uniqueness check, modules
			// sharing a Dev are reduced to their first entry, so adding the same module twice is
			// not reported as duplicate names.
			var extensionModulesList = extensionModules.ToList();

			// enforce invariant: container name must be unique
			EnforceUniqueContainerNameInvariants(_mainDeviceFamily, extensionModulesList
				.GroupBy(item => item.Dev)
				.Select(item => item.First())
				.Select(item => item.DeviceFamily)
				.OfType<ContainersVer2System>());

			_extensionModuleFamilies = extensionModulesList
					.Select(item => item.DeviceFamily)
					.OfType<ContainersVer2System>()
					.ToList();

			_descriptionItemRepository = descriptionItemRepository;

			_containers = new Dictionary<string, IList<DescriptionItem>>();
			_versions = new Dictionary<string, uint>();
		}

		/// <inheritdoc />
		public ContainerDescriptor LoadContainerTemplateByName(string containerName)
		{
			if (containerName == null)
				throw new ArgumentNullException(nameof(containerName));

			// Read before the cache check so that every load, cached or not, registers the name
			// with version 0 if it is new.
			var containerVersion = GetCurrentVersion(containerName);

			if (_containers.TryGetValue(containerName, out var containerDescriptor))
				return new ContainerDescriptor(containerDescriptor.Clone()) { Version = containerVersion };

			try
			{
				// First throws InvalidOperationException when no family defines the name; that
				// exception, like any InvalidOperationException from this block, is rethrown with
				// the container name in the message.
				var (containerSystem, containerDescription) = FindContainerDescriptionByName(containerName);

				// The path is built from the shared device bin folder, the defining family's
				// BaseDirectory and the container's DetailDescriptorFileName.
				containerDescriptor = _descriptionItemRepository.LoadFromTemplateIfExist(Path.Combine(JalmenexLogicFolderPath.JalmenexLogicBinDevicePath, containerSystem.BaseDirectory, containerDescription.DetailDescriptorFileName)).ToList();
				_containers.Add(containerName, containerDescriptor);
			}
			catch (InvalidOperationException ex)
			{
				throw new InvalidOperationException(
					string.Format(Properties.Resources.ContainerFileNotDefined, containerName), ex
					);
			}

			return new ContainerDescriptor(containerDescriptor.Clone()) { Version = containerVersion };
		}

		/// <inheritdoc />
		public ContainerDescriptor LoadLogicContainerTemplate()
		{
			var containerVersion = GetCurrentVersion(LogicContainerName);

			if (_logicContainerDescriptor != null)
			{
				var logicContainer = ContainerDescriptor.CreateLogicContainer(_logicContainerDescriptor.Clone());
				logicContainer.Version = containerVersion;
				return logicContainer;
			}

			try
			{
				// The logic template always comes from the main device family, never from an
				// extension module.
				var templateName = Path.Combine(JalmenexLogicFolderPath.JalmenexLogicBinDevicePath, _mainDeviceFamily.BaseDirectory, _mainDeviceFamily.LogicFileName);

				_logicContainerDescriptor = _descriptionItemRepository.LoadFromTemplateIfExist(templateName).ToList();

				var logicContainer = ContainerDescriptor.CreateLogicContainer(_logicContainerDescriptor.Clone());
				logicContainer.Version = containerVersion;
				return logicContainer;
			}
			catch (InvalidOperationException)
			{
				throw new InvalidOperationException(Properties.Resources.LogicFileNameMissing);
			}

		}

		/// <inheritdoc />
		public void StoreContainer(ContainerDescriptor containerDescriptor)
		{
			var containerName = containerDescriptor.Name;
			var allItems = containerDescriptor.GetAllSections().ToList();

			// Example: a load returns Version 0, and storing changed sections with Version 0
			// raises the counter to 1. A second holder still at Version 0 that stores different
			// sections then gets ContainerHasBeenChangedException. Unchanged content, or a
			// container never loaded or stored, skips this check.
			if (IsContainerChanged(containerName, allItems))
			{ // версия требует увеличения
				IncrementStoreVersion(
					containerName,
					containerDescriptor.Version
					);
			}

			try
			{
				var (containerSystem, containerDescription) = FindContainerDescriptionByName(containerName);
				var templateName = Path.Combine(JalmenexLogicFolderPath.JalmenexLogicBinDevicePath, containerSystem.BaseDirectory, containerDescription.DetailDescriptorFileName);

				_descriptionItemRepository.StoreToFileWithTemplateCreating(allItems, templateName);
				// A clone of the written sections becomes the baseline for the next change
				// comparison and for later loads.
				_containers[containerName] = allItems.Clone().ToList();
			}
			catch (InvalidOperationException)
			{
				throw new InvalidOperationException(string.Format(Properties.Resources.ContainerFileNotDefined, containerName));
			}
		}

		/// <inheritdoc />
		public void StoreLogicContainer(ContainerDescriptor logicDescriptor)
		{
			var allItems = logicDescriptor.GetAllSections().ToList();

			if (IsContainerChanged(LogicContainerName, allItems))
			{ // версия требует увеличения
				IncrementStoreVersion(
					LogicContainerName,
					logicDescriptor.Version
					);
			}

			try
			{
				var templateName = Path.Combine(JalmenexLogicFolderPath.JalmenexLogicBinDevicePath, _mainDeviceFamily.BaseDirectory, _mainDeviceFamily.LogicFileName);
				_descriptionItemRepository.StoreToFileWithTemplateCreating(allItems, templateName);
				_logicContainerDescriptor = allItems.Clone().ToList();
			}
			catch (InvalidOperationException)
			{
				throw new InvalidOperationException(Properties.Resources.LogicFileNameMissing);
			}
		}

		/// <inheritdoc />
		public IEnumerable<ContainerDescriptor> LoadContainersBySpecification(ISpecification<ContainerDescription> specification)
		{
			// Searches only the main family's descriptions. The result is lazy, so each
			// enumeration calls LoadContainerTemplateByName again for every match.
			return _mainDeviceFamily.ContainerDescriptions
				.Where(specification.IsSatisfied)
				.Select((item) => LoadContainerTemplateByName(item.Name));
		}

		private (ContainersVer2System containerSystem, ContainerDescription containerDescription) FindContainerDescriptionByName(string containerName)
		{
			// Searches the main family first, then the extension families in list order.
			return Enumerable.Repeat(_mainDeviceFamily, 1)
				.Concat(_extensionModuleFamilies)
				.Select((item) => (system: item, description: item.GetContainerDescriptionByName(containerName)))
				.First((item) => (item.description != null));
		}

		private static void EnforceUniqueContainerNameInvariants(ContainersVer2System deviceSystem, IEnumerable<ContainersVer2System> extensionModuleSystems)
		{
			// Example: if the main family and one extension both define "Analog", the group
			// "Analog" has two entries and construction fails with that name.
			var catastrophicNonUniqueness =
			Enumerable.Repeat(deviceSystem, 1)
				.Concat(extensionModuleSystems)
				.SelectMany(item => item.ContainerDescriptions)
				.GroupBy(item => item.Name)
				.FirstOrDefault(item => item.Count() > 1);

			if (catastrophicNonUniqueness != null)
			{
				throw new InvalidOperationException(String.Format(Properties.Resources.ContainerNameNotUnique, catastrophicNonUniqueness.Key));
			}
		}

		private bool IsContainerChanged(string containerName, IEnumerable<DescriptionItem> savingContainer)
		{
			// A null logic cache, or any other name, falls through to the _containers lookup.
			var oldContainer = containerName == LogicContainerName ? _logicContainerDescriptor : null;
			if (oldContainer == null && !_containers.TryGetValue(containerName, out oldContainer))
			{ // container is not loaded - it cannot be changed
				return false;
			}

			// Each list is serialized and hashed with MD5; the container counts as changed when
			// the two hashes differ.
			return !System.Security.Cryptography.MD5.Create().ComputeHash(DescriptionItemSerializer.Serialize(oldContainer).ToArray())
					.SequenceEqual(System.Security.Cryptography.MD5.Create().ComputeHash(DescriptionItemSerializer.Serialize(savingContainer).ToArray()));
		}

		private uint GetCurrentVersion(string containerName)
		{
			if (_versions.TryGetValue(containerName, out var value))
				return value;

			_versions[containerName] = 0;
			return 0;
		}

		private void IncrementStoreVersion(string containerName, uint containerVersion)
		{
			// The caller's version must equal the stored counter; otherwise someone else has
			// stored a change since that copy was loaded.
			if (_versions.TryGetValue(containerName, out var value))
			{
				if (containerVersion != value)
					throw new ContainerHasBeenChangedException();

				_versions[containerName] = value + 1;
				return;
			}
			// No counter exists yet, so the name starts at 0 and no version check is made.
			_versions[containerName] = 0;
		}
	}
}
