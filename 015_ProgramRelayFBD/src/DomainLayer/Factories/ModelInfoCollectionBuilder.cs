/*
 * Assembles a device's list of model infos through chained calls. Each call adds models only when
 * the device description supports them, and the single-instance models are added only when the
 * list has none of that type yet. The list starts as a copy of the given models, or empty. Build
 * returns the builder's own list, so later builder calls still change it.
 * HandleContainerStoredModels works only on models already in the list, so it should come after
 * the calls that add them.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.ContainersVer2;
using ProgramRelayFBD.DomainLayer.Entities;
using ProgramRelayFBD.DomainLayer.Services;
using ProgramRelayFBD.DomainLayer.Services.ContainersVer2;
using ProgramRelayFBD.Models;
using Jalmenex.DeviceContainersVer2;

namespace ProgramRelayFBD.DomainLayer.Factories
{
	public sealed class ModelInfoCollectionBuilder : ProgramRelayFBD.ApplicationLayer.Interfaces.IModelInfoCollectionBuilder
	{
		private readonly DeviceDescription _deviceDescription;
		private readonly List<IModelInfo> _models;

		public ModelInfoCollectionBuilder(DeviceDescription deviceDescription, IEnumerable<IModelInfo> models = null)
		{
			this._deviceDescription = deviceDescription;
			this._models = models?.ToList() ?? new List<IModelInfo>();
		}

		public ModelInfoCollectionBuilder AddDataTimeModel(Device device)
		{
			if (this._deviceDescription.CanSetTime && !this._models.OfType<DateTimeModel>().Any())
			{
				this._models.Add(new DateTimeModel(device));
			}
			return this;
		}

		/// <summary>
		/// No duplicate check is made, so each call adds one model per family screen again. Each
		/// loaded module must implement IModelFactory, or the cast throws.
		/// </summary>
		public ModelInfoCollectionBuilder AddScreenModel()
		{
			foreach (var model in LoadDeviceScreens(this._deviceDescription)
								  .Select(module => ((IModelFactory)module).CreateModel(-1)))
			{
				this._models.Add(model);
			}
			return this;
		}

		public ModelInfoCollectionBuilder AddAlgorithmPropertiesModel()
		{
			if (this._deviceDescription.HasExtendedDevParameter && !this._models.OfType<AlgorithmPropertiesModel>().Any())
			{
				this._models.Add(new AlgorithmPropertiesModel());
			}
			return this;
		}

		/// <summary>
		/// A device of the container system version 2 keeps one main device model; it is added
		/// when the list has none.
		/// </summary>
		public ModelInfoCollectionBuilder AddContainersVer2DeviceModel(DrawingDocument projectDocument)
		{
			if (this._deviceDescription.DeviceFamily is ContainersVer2System && !this._models.OfType<ContainersVer2.Model.DeviceModel>().Any())
			{
				this._models.Add(new ContainersVer2.Model.DeviceModel());
			}
			return this;
		}

		public ModelInfoCollectionBuilder HandleContainerStoredModels()
		{
			if (this._deviceDescription.DeviceFamily is ContainersVer2System containerSystem)
			{
				// The supported container template file names are read from the logic binary
				// folder. Those names are then synchronized against every container-stored model
				// currently in the list.
				var availableContaintes = containerSystem.GetSupportedContainerTemplateFileNames(JalmenexLogicFolderPath.JalmenexLogicBinPath);
				var containerFileBuilder = new ContainerFileBuilder(availableContaintes);
				containerFileBuilder.Synchronize(this._models.OfType<IContainerStoreModel>());
			}
			return this;
		}

		public List<IModelInfo> Build()
		{
			return this._models;
		}

		/// <summary>
		/// Lazily loads one module per screen description, from its library under the application
		/// base directory by class name, and initializes it with null. Loading happens only as
		/// AddScreenModel enumerates.
		/// </summary>
		private static IEnumerable<IModule> LoadDeviceScreens(DeviceDescription deviceDescription)
		{
			foreach (var deviceScreenDescription in deviceDescription.DeviceFamily.DeviceScreens)
			{
				var module = ModuleLoader.CreateInstanceFromModule<IModule>(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, deviceScreenDescription.Library), deviceScreenDescription.ClassName);
				module.Initialize(null);
				yield return module;
			}
		}
	}
}
