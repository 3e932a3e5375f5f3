/*
 * Keeps the latest per-page settings of the variables view: column widths keyed by page name and
 * the selected variable keyed by page id. Each update merges into the stored dictionaries, so an
 * entry with an existing key replaces the old one and pages absent from the input keep their
 * earlier values.
 */
using System.Collections.Generic;

namespace ProgramRelayFBD.ApplicationLayer.ProjectSession
{
    public class ConfigVariablesViewModel
    {
        public int ViewWidth { get; private set; }
        public int ViewHeight { get; private set; }

        private readonly Dictionary<string, VariablesPageState> _pageToState = new Dictionary<string, VariablesPageState>();
        public IEnumerable<VariablesPageState> PageStates => _pageToState.Values;

        private readonly Dictionary<string, VariablesPageConfig> _pageToConfig = new Dictionary<string, VariablesPageConfig>();
        public IEnumerable<VariablesPageConfig> PageWithColumnsWidth => _pageToConfig.Values;

        /// <summary>
        /// A null list throws before anything is written, so the view size stays unchanged as well.
        /// If two configs share a PageName, the later one wins.
        /// </summary>
        public void UpdateConfigs(int width, int height, IEnumerable<VariablesPageConfig> newConfigs)
        {
            if (newConfigs == null)
                throw new System.ArgumentNullException(nameof(newConfigs));


            ViewWidth = width;
            ViewHeight = height;

            foreach (var newConfig in newConfigs)
            {
                _pageToConfig[newConfig.PageName] = newConfig;
            }
        }

        /// <summary>
        /// If two states share a PageId, the later one wins. States already stored for other pages
        /// are kept.
        /// </summary>
        public void UpdateStates(IEnumerable<VariablesPageState> newStates)
        {
            if (newStates == null)
                throw new System.ArgumentNullException(nameof(newStates));

            foreach (var item in newStates)
            {
                _pageToState[item.PageId] = item;
            }
        }
    }
}
