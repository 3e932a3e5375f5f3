/*
 * Concrete variable controller that passes the document's variable manager and device settings
 * models straight to BaseVariablesController, adding no behavior.
 */
using System.Collections.Generic;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay.Common.Configuration;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.Helper
{
    internal sealed class VariableController : BaseVariablesController
    {
        public VariableController(VariableInfoManager documentVariables, IList<IModelInfo> deviceSettingsModels)
            : base(documentVariables, deviceSettingsModels)
        {
        }
    }
}
