/*
 * Fetches the online catalogue of macros, network devices, ST functions and ST function blocks,
 * and hands each category's entries to a presenter. For each category, Load gets the base
 * addresses from the paths provider and loads every address in turn. Each address yields a list of
 * components deserialized from its config file. Entries whose minimum version is above the running
 * application are dropped. The rest are tagged, marked with their in-project state and registered
 * with the status synchronizer before the presenter receives them. A failure anywhere in a
 * category discards that whole category and shows one error message for it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DomainTemplates;
using Jalmenex.General;
using Jalmenex.General.OnlineDescriptions;
using ProgramRelayFBD.DomainLayer.OnlineResources.Descriptors;

namespace ProgramRelayFBD.ApplicationLayer.OnlineResources
{
    public class LoadComponentsFromOnlineBaseService : ILoadComponentsFromOnlineBaseService
    {
        /// <summary>
        /// File name passed to the proxy with every base address when the component list is
        /// fetched.
        /// </summary>
        private const string ConfigFileName = "config.xml";

        private readonly ISpecification<ComponentManagerOnlineEntity> _componentInProjectSpecification;

        private readonly IComponentsStatusSynchronizer _synchronizer;

        private readonly IOnlineComponentDeserializer _deserializer;

        private readonly IComponentManagerOnlineProxy _onlineProxy;

        private readonly IOnlineBasePathsProvider _onlineBasePathsProvider;

        /// <summary>
        /// Maps each category type to the error shown when that category fails to load; it has an
        /// entry for exactly the four types Load uses.
        /// </summary>
        private static readonly IReadOnlyDictionary<Type, string> ErrorMessages =
            new Dictionary<Type, string>
            {
                [typeof(OnlineMacro)] = Properties.Resources.MacroConfigError,
                [typeof(OnlineLibraryNetDevice)] = Properties.Resources.DeviceConfigError,
                [typeof(OnlineStFunction)] = Properties.Resources.StFunctionConfigError,
                [typeof(OnlineStFunctionBlock)] = Properties.Resources.StFunctionBlockConfigError
            };

        public LoadComponentsFromOnlineBaseService(
            ISpecification<ComponentManagerOnlineEntity> componentInProjectSpecification,
            IComponentsStatusSynchronizer synchronizer,
            IOnlineComponentDeserializer deserializer,
            IComponentManagerOnlineProxy onlineProxy,
            IOnlineBasePathsProvider onlineBasePathsProvider)
        {
            // Only the paths provider is null-checked here; the other dependencies are stored as
            // given.
            _componentInProjectSpecification = componentInProjectSpecification;
            _synchronizer = synchronizer;
            _deserializer = deserializer;
            _onlineProxy = onlineProxy;
            _onlineBasePathsProvider = onlineBasePathsProvider ?? throw new ArgumentNullException(nameof(onlineBasePathsProvider));
        }

        /// <summary>
        /// Categories are awaited one after another, so a failed category only adds its own error
        /// and the next category still loads.
        /// </summary>
        public async Task Load(IOnlineComponentManagerPresenter onlinePresenter)
        {
            await LoadComponentsByCategory<OnlineMacro>(
                onlinePresenter,
                _onlineBasePathsProvider.GetOnlineBasePaths(ComponentTypesEnum.Macro));

            await LoadComponentsByCategory<OnlineLibraryNetDevice>(
                onlinePresenter,
                _onlineBasePathsProvider.GetOnlineBasePaths(ComponentTypesEnum.FbdDevice));

            await LoadComponentsByCategory<OnlineStFunction>(
                onlinePresenter,
                _onlineBasePathsProvider.GetOnlineBasePaths(ComponentTypesEnum.Function));

            await LoadComponentsByCategory<OnlineStFunctionBlock>(
                onlinePresenter,
                _onlineBasePathsProvider.GetOnlineBasePaths(ComponentTypesEnum.FunctionBlock));
        }

        private async Task LoadComponentsByCategory<T>(
            IOnlineComponentManagerPresenter onlinePresenter,
            IEnumerable<string> baseAddresses)
            where T : ComponentManagerOnlineEntity
        {
            try
            {
                // Select is lazy, so each download task is created only when the loop below
                // reaches it, and the next is not created until the previous one has been awaited.
                var configTasks = baseAddresses.Select(DownloadComponent<T>);
                var configs = new List<T>();

                foreach (var configTask in configTasks)
                {
                    var componentConfig = await configTask;
                    configs.AddRange(componentConfig);
                }

                // Entries with no minimum version are kept as they are; only entries that state
                // one go through the version check.
                var componentsWithoutRequiredVersion = configs
                    .Where(component => string.IsNullOrEmpty(component.MinRequiredVersion));

                var componentsWithRequiredVersion = SelectComponentsOfValidVersion(configs
                    .Where(component => !string.IsNullOrEmpty(component.MinRequiredVersion)));

                // Unversioned entries come first in the list given to the presenter, followed by
                // the versioned entries that passed the check.
                AddComponents(componentsWithoutRequiredVersion.Concat(componentsWithRequiredVersion).ToList(), onlinePresenter);
            }
            catch (Exception)
            {
                // Reached by any failure in the category, including a bad version string, because
                // the version filter only runs when ToList enumerates it inside the try; nothing
                // from that category reaches the presenter.
                ShowErrorMessage<T>(onlinePresenter);
            }
        }

        /// <summary>
        /// Used as the proxy's callback for reading a fetched file; a null result becomes an
        /// exception so the caller reports the category as failed.
        /// </summary>
        private List<T> DeserializeContent<T>(string fileName)
            where T : ComponentManagerOnlineEntity
        {
            return _deserializer.Deserialize<T>(fileName) ??
                throw new InvalidOperationException();
        }

        private void AddComponents<T>(
            List<T> components,
            IOnlineComponentManagerPresenter onlinePresenter)
            where T : ComponentManagerOnlineEntity
        {
            foreach (var component in components)
            {
                // The group name is added as a tag so the entry can also be found under its group.
                component.Tags.Add(component.GroupName);
                component.InProjectState = _componentInProjectSpecification
                    .IsSatisfied(component);
                _synchronizer
                    .ObserveStatus(component);
            }

            // The whole category is passed to the presenter in one call, after every entry has
            // been prepared.
            onlinePresenter.AddComponents(components);
        }

        private static void ShowErrorMessage<T>(
            IOnlineComponentManagerPresenter onlinePresenter)
        {
            onlinePresenter.AddErrorMessage(ErrorMessages[typeof(T)]);
        }

        private static IEnumerable<ComponentManagerOnlineEntity> SelectComponentsOfValidVersion(
            IEnumerable<ComponentManagerOnlineEntity> componentsWithRequiredVersion)
        {
            foreach (var component in componentsWithRequiredVersion)
            {
                // Version.Parse throws on a malformed string, which fails the whole category in
                // the caller.
                var requiredVersion = Version.Parse(component.MinRequiredVersion);

                // For example, with application version 2.1, "2.0" is kept and "2.3" is skipped.
                if (NativeMethods.ApplicationVersion >= (requiredVersion))
                {
                    yield return component;
                }
            }
        }

        private Task<List<T>> DownloadComponent<T>(string address)
            where T : ComponentManagerOnlineEntity
        {
            return _onlineProxy.CreateTempLocalFileCopy<List<T>>(
                address,
                ConfigFileName,
                DeserializeContent<T>);
        }
    }
}
