/*
 * Saves and restores device options as one "DeviceOptions" section. On save, three lists are
 * stored under version 3: interface options, module options and adjustment options. On load, the
 * version decides how many lists are read back, and then each distinct restored model info is
 * passed to the deserialization hook.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nevron.Diagram.Extensions;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.InfrastructureLayer.Details.Serialization;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.Serialization
{
	sealed class DeviceOptionsSection : BaseSection
	{
		const uint CurrentVersion = 3;

		private readonly IDeviceAdjustmentOptionsRepository _deviceAdjustmentOptionsRepo;
		
		public DeviceOptionsSection(IDeviceAdjustmentOptionsRepository deviceAdjustmentOptionsRepo, BaseSection next = null) : base(next)
		{
			_deviceAdjustmentOptionsRepo = deviceAdjustmentOptionsRepo;
		}

		protected override IEnumerable<NPersistentSection> GetSections(SectionLoader loader)
		{
			var deviceOptions= loader.MainForm.Presenter;
			var toSave = new[]
			{
				deviceOptions.DeviceInterfacesOptions,
				deviceOptions.DeviceModulesOptions,
				_deviceAdjustmentOptionsRepo.GetAll().ToList()
			}
			.Select(item => item.Where(el =>
			{
				var custom = (object)el;
				var attributes = custom.GetType().GetCustomAttributes(typeof(SerializableAttribute), false);
				return attributes.Any();
			}).ToList())
			.ToArray();

			yield return new NPersistentSection("DeviceOptions", new VersionSection(CurrentVersion, toSave));
		}

		internal static void LoadSection(
			InfrastructureLayer.Adapters.FormPresenter mainPresenter, 
			NPersistentSection section, 
			BaseModelInfoDeserialization modelInfoDeserialization,
			IDeviceAdjustmentOptionsRepository deviceAdjustmentOptionsRepo)
		{
			var versionSection = section.Object as VersionSection;
			if (versionSection == null)
			{
				throw new System.Runtime.Serialization.SerializationException(Resources.String563);
			}

			var version = versionSection.Version;
			// Version 1 held just the interface options list and returns before the
			// deserialization hook runs.
			if (version == 1)
			{
				mainPresenter.DeviceInterfacesOptions = versionSection.Object as List<IModelInfo>;
				return;
			}

			var options = versionSection.Object as List<IModelInfo>[];
			if (options == null || options.Length < 2)
			{
				throw new System.Runtime.Serialization.SerializationException(Resources.String605);
			}

			if (version >= 2)
			{
				mainPresenter.DeviceInterfacesOptions = options[0];
				mainPresenter.DeviceModulesOptions = options[1];
			}

			// From version 3 the repository is emptied and refilled from the third list. For
			// version 2 it keeps what it held, and those entries still reach the hook below.
			if (version >= 3)
			{
				deviceAdjustmentOptionsRepo.Clear();
				foreach (var option in options[2])
				{
					deviceAdjustmentOptionsRepo.Add(option);
				}
			}

			// Union drops duplicate model infos, so each distinct one is passed to OnDeserialize
			// once.
			var allModelInfos = mainPresenter.DeviceInterfacesOptions.Union(mainPresenter.DeviceModulesOptions).Union(deviceAdjustmentOptionsRepo.GetAll());
			foreach (var option in allModelInfos)
			{
				modelInfoDeserialization.OnDeserialize(option);
			}
		}
	}
}
