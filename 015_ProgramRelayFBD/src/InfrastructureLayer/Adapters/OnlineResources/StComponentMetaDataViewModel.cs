/*
 * Display data for one ST component's metadata. All properties are init-only and set once through
 * an object initializer. Dates, password state and version are held as strings, and inputs and
 * outputs as collections of pin view models.
 */
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.DomainLayer.OnlineResources.ST;
using ProgramRelayFBD.Properties;
using System.Collections.Generic;
using System.Drawing;
using System.Text.RegularExpressions;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineResources
{
    public class StComponentMetaDataViewModel
    {
        #region Properties
        public string HeaderText { get; init; }
        public Image Image { get; init; }
        public string CreationData { get; init; }
        public string ModificationData { get; init; }
        public string Author { get; init; }
        public string Group { get; init; }
        public string HasPassword { get; init; }
        public string VersionInfo { get; init; }

        /// <summary>
        /// Both pin collections default to empty lists, so a view model built without setting them
        /// reports zero pins rather than null.
        /// </summary>
        public IReadOnlyCollection<ComponentPinViewModel> Inputs { get; init; } = new List<ComponentPinViewModel>();
        public IReadOnlyCollection<ComponentPinViewModel> Outputs { get; init; } = new List<ComponentPinViewModel>();

        public bool IsComponentOfRequiredVersion { get; init; }
        #endregion
    }
}
