/*
 * Holds the settings for replicating a variable into numbered copies: base name, start number,
 * copy count and address step. Count and start number start at 1 and the step starts at the given
 * minimum. MinParameterValue and MaxParameterValue give views the bounds of 1 to 100. Setting a
 * property raises no change notification.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Jalmenex.InterfaceLora.Properties;

namespace Jalmenex.InterfaceLora.Infrastructure.Adapters.Presenters
{
    internal class VariableReplicationPresenter : ObservableObject
    {
        private const char Colon = ':';

        public VariableReplicationPresenter(string baseVariableName, int minAddressStep)
        {
            BaseVariableName = baseVariableName;
            MinAddressStep = minAddressStep;

            Count = 1;
            StartNumber = 1;
            // The step starts at the smallest allowed value, so consecutive copies begin as close
            // together as allowed.
            AddressStep = minAddressStep;
        }

        public string BaseVariableName { get; set; }

        public int StartNumber { get; set; }

        public int Count { get; set; }

        public int AddressStep { get; set; }

        /// <summary>
        /// Fixed at construction, unlike AddressStep, which can be edited.
        /// </summary>
        public int MinAddressStep { get; }

        public int MinParameterValue => 1;

        public int MaxParameterValue => 100;

        public string NameDescription => $"{Resources.Name}{Colon}";

        public string StartNumberDescription => $"{Resources.StartNumber}{Colon}";

        public string CountDescription => $"{Resources.Count}{Colon}";

        public string AddressStepDescription => $"{Resources.AddressStep}{Colon}";
    }
}
