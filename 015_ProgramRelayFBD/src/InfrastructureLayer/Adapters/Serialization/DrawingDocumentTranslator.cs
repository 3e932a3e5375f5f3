/*
 * Converts diagram elements and connectors to and from their serialization store models. When
 * reading, it picks a path by the store model's runtime type. Dynamic input/output and module
 * input/output models are rebuilt from their snapshots, using a module fetched from the dynamic
 * in/out proxy. The module variants also attach a device description found through project
 * settings. Every other element type goes to ElementTranslator. Writing mirrors these branches,
 * and connectors map to either a feedback or a simple store model. Modules fetched while loading
 * get a private host whose UI members do nothing.
 */
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.MessageBox;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Connectors;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;
using ProgramRelayFBD.Proxies;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text.Json;
using System.Windows.Forms;
using ModuleOutputElement = ProgramRelayFBD.Elements.DynamicElements.ModuleOutputElement;
using OutputDynamicElement = ProgramRelayFBD.Elements.DynamicElements.OutputDynamicElement;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization
{
	public class DrawingDocumentTranslator
	{
		/// <summary>
		/// Each call makes a new host for the module lookups. connectedElements is only passed on
		/// to the ElementTranslator fallback; the four module-related branches do not use it.
		/// </summary>
		internal static Element From(BaseElementStoreModel storeModel, List<(Element, Guid)> connectedElements, IDynamicInOutProxy dynamicInOutProxy, IProjectSettingsModelRepository projectSettingsModelRepository)
		{
			DeserializingModuleHost defaultModuleHost = new();

			return storeModel switch
			{
				InputDynamicStoreModel moduleInputElementStoreModel => InputDynamicElement.FromSnapshot(moduleInputElementStoreModel.CreatElementSnapshot(), dynamicInOutProxy.GetModule(moduleInputElementStoreModel.ModuleName, moduleInputElementStoreModel.Company, defaultModuleHost)),
				OutputDynamicStoreModel moduleInputElementStoreModel => OutputDynamicElement.FromSnapshot(moduleInputElementStoreModel.CreateElementSnapshot(), dynamicInOutProxy.GetModule(moduleInputElementStoreModel.ModuleName, moduleInputElementStoreModel.Company, defaultModuleHost)),
				ModuleInputElementStoreModel moduleInputElementStoreModel => CreateModuleInputElement(moduleInputElementStoreModel, dynamicInOutProxy, defaultModuleHost, projectSettingsModelRepository),
				ModuleOutputElementStoreModel moduleInputElementStoreModel => CreateModuleOutputElement(moduleInputElementStoreModel, dynamicInOutProxy, defaultModuleHost, projectSettingsModelRepository),
				_ => ElementTranslator.From(storeModel, connectedElements),
			};
		}

		private static ModuleInputElement CreateModuleInputElement(ModuleInputElementStoreModel storeModel,
			IDynamicInOutProxy dynamicInOutProxy,
			DeserializingModuleHost defaultModuleHost,
			IProjectSettingsModelRepository projectSettingsModelRepository)
		{
			// The project settings map the store model's ExtensionModuleUId to a device. Its
			// HardwareDev is compared, ignoring case, with each description's Dev from the shared
			// ModuleDescriptionAgent. The first match is used, and the result is null if nothing
			// matches.
			IDeviceModuleModelInfo device = projectSettingsModelRepository.GetDeviceExtensionModelById(storeModel.ExtensionModuleUId);
			DeviceDescription moduleDescription = ModuleDescriptionAgent.Instance.GetModuleDescriptions().FirstOrDefault(item => string.Equals(item.Dev, device.HardwareDev, StringComparison.OrdinalIgnoreCase));

			return ModuleInputElement.FromSnapshot(
				storeModel.CreateElementSnapshot(),
				dynamicInOutProxy.GetModule(storeModel.ModuleName, storeModel.Company, defaultModuleHost),
				moduleDescription);
		}

		private static ModuleOutputElement CreateModuleOutputElement(ModuleOutputElementStoreModel storeModel,
			IDynamicInOutProxy dynamicInOutProxy,
			DeserializingModuleHost defaultModuleHost,
			IProjectSettingsModelRepository projectSettingsModelRepository)
		{
			// The description lookup is the same as in CreateModuleInputElement: the device is
			// found by ExtensionModuleUId, and the first description whose Dev equals its
			// HardwareDev, ignoring case, is used.
			IDeviceModuleModelInfo device = projectSettingsModelRepository.GetDeviceExtensionModelById(storeModel.ExtensionModuleUId);
			DeviceDescription moduleDescription = ModuleDescriptionAgent.Instance.GetModuleDescriptions().FirstOrDefault(item => string.Equals(item.Dev, device.HardwareDev, StringComparison.OrdinalIgnoreCase));

			return ModuleOutputElement.FromSnapshot(
				storeModel.CreateElementSnapshot(),
				dynamicInOutProxy.GetModule(storeModel.ModuleName, storeModel.Company, defaultModuleHost),
				moduleDescription);
		}



		/// <summary>
		/// Only the simple and feedback connector store models can be rebuilt; any other store
		/// model type throws NotSupportedException.
		/// </summary>
		internal static Connector From(BaseConnectorStoreModel storeModel)
		{
			return storeModel switch
			{
				SimpleConnectorStoreModel simpleConnectorModel => simpleConnectorModel.CreateConnector(),
				FeedBackConnectorStoreModel feedBackModel => feedBackModel.CreateConnector(),
				_ => throw new NotSupportedException(),
			};
		}

		/// <summary>
		/// Each element snapshot is turned into the matching store model, so that From can later
		/// rebuild the same element kind. Element types without their own branch go to
		/// ElementTranslator.
		/// </summary>
		internal static BaseElementStoreModel To(Element element)
		{
			return element switch
			{
				InputDynamicElement moduleInputElement => InputDynamicStoreModel.From(moduleInputElement.CreateSnapshot()),
				OutputDynamicElement moduleOutputElement => OutputDynamicStoreModel.From(moduleOutputElement.CreateSnapshot()),
				ModuleInputElement moduleInputElement => ModuleInputElementStoreModel.From(moduleInputElement.CreateSnapshot()),
				ModuleOutputElement moduleOutputElement => ModuleOutputElementStoreModel.From(moduleOutputElement.CreateSnapshot()),
				_ => ElementTranslator.To(element),
			};
		}

		internal static BaseConnectorStoreModel To(Connector connector)
		{
			// The Connector arm matches any connector that reaches it, so the feedback arm must
			// stay above it, or feedback connectors would be saved as simple ones.
			return connector switch
			{
				FeedBackConnector feedBackConnector => FeedBackConnectorStoreModel.From(feedBackConnector),
				Connector simpleConnector => SimpleConnectorStoreModel.From(simpleConnector),
				_ => throw new NotSupportedException(connector.GetType().FullName),
			};
		}

		/// <summary>
		/// This host is used while loading from storage. ShowMessage returns the default
		/// DialogResult (None), notifications and error details are dropped, and context commands
		/// are empty.
		/// </summary>
		private sealed class DeserializingModuleHost : IModuleHost
		{
			public DialogResult ShowMessage(string text, MessageBoxButtons buttons, Image image, IWin32Window owner = null, IHyperLinkProcessor hyperLinkProcessor = null, string footer = null) => default;


			public void ShowNotification(string title, string message, Image image) { }

			public void ShowErrorMessageWithDetails(Exception exception, IWin32Window owner = null) { }

			/// <summary>
			/// A module that asks for its device description during loading gets
			/// NotSupportedException instead of a value.
			/// </summary>
			public DeviceDescription GetDeviceDescription() => throw new NotSupportedException();

			public NCommand[] GetContextCommands(TreeNodeEx ownerNode) => Array.Empty<NCommand>();

			/// <summary>
			/// Parses the JSON text with System.Text.Json into the concrete description type. The
			/// literal "null" gives null, and malformed text throws JsonException.
			/// </summary>
			public IContainerInputOutputParameterDescription Deserialize(string data) => JsonSerializer.Deserialize<ContainerInputOutputParameterDescription>(data);
		}
	}
}
