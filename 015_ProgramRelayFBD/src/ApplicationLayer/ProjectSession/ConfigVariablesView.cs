/*
 * Keeps the last reported size of the variables view and one column-layout config per page name,
 * merging each update into what was stored before.
 */
using System;
using System.Collections.Generic;

namespace ProgramRelayFBD.ApplicationLayer.ProjectSession
{
    public class ConfigVariablesView
    {
        public int ViewWidth { get; private set; }
        public int ViewHeight { get; private set; }
        public IEnumerable<VariablesPageConfig> PageWithColumnsWitdh
        {
            get { return _pageToConfig.Values; }
        }

        private readonly Dictionary<string, VariablesPageConfig> _pageToConfig = new Dictionary<string, VariablesPageConfig>();

        /// <summary>
        /// The null check runs before any state changes. Configs are keyed by PageName, so a later
        /// item for the same page replaces an earlier one, and pages absent from newConfigs keep
        /// their previous config.
        /// </summary>
        public void UpdateConfigs(int width, int height, IEnumerable<VariablesPageConfig> newConfigs)
        {
            if (newConfigs == null)
                throw new ArgumentNullException(nameof(newConfigs));
            ViewWidth = width;
            ViewHeight = height;
            foreach (var item in newConfigs)
            {
                _pageToConfig[item.PageName] = item;
            }
        }
    }
}
