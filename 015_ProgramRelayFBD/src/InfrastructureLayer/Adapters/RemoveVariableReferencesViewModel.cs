/*
 * Holds the data for a dialog that lists parameter names under the current brand's application
 * title.
 */
using System.Collections.Generic;
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    public class RemoveVariableReferencesViewModel
    {
        public string Title => Brand.Current.AppTitle;

        public List<string> Parameters { get; }

        public RemoveVariableReferencesViewModel(IEnumerable<string> parameterNames)
        {
            Parameters = new List<string>();
            // AddRange copies the names at once, so later changes to the source sequence do not
            // reach Parameters.
            Parameters.AddRange(parameterNames);
        }
    }
}
