/*
 * Decides which pasted variables a device can accept. Each validator pairs one specification with
 * the message logged when a variable fails it. The static factories build the list for a device:
 * common rules first (float, retain, remote network and service variables), and for documents
 * only, a final same-slot rule. A macro gets the common rules alone. Callers run Validate of each
 * validator against a variable and collect the messages in a shared log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DomainTemplates;
using DomainTemplates.Specifications;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.PasteToDiagram;
using ProgramRelayFBD.DomainLayer.VariableDescriptors.Specifications;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.DomainLayer.Services.PasteToDiagram
{
    /// <summary>
    /// Проверяет, может ли устройство документа принять вставляемую переменную.
    /// </summary>
    internal sealed class CanSupportVariableValidator
    {
        /// <summary>
        /// Rule that a variable must satisfy; the constructor requires it, so Validate never meets
        /// a null one.
        /// </summary>
        private readonly ISpecification<BaseVariableInfo> _specification;
        private readonly string _errorMessage;

        public CanSupportVariableValidator(ISpecification<BaseVariableInfo> specification, string errorMessage)
        {
            _specification = specification ?? throw new ArgumentNullException(nameof(specification));
            _errorMessage = errorMessage;
        }

        /// <summary>
        /// Returns false and writes the message to the log when the variable is refused.
        /// </summary>
        public bool Validate(BaseVariableInfo variable, ICollection<string> errorLog)
        {
            // Only a refusal touches the log, so one log can gather the messages of several
            // validators for the same variable.
            if (_specification.IsSatisfied(variable))
            {
                return true;
            }

            errorLog.Add(_errorMessage);
            return false;
        }

        /// <summary>
        /// Проверки переменных, вставляемых на <see cref="DrawingDocument"/>.
        /// </summary>
        public static IEnumerable<CanSupportVariableValidator> GetVariableValidatorsForDocument(DeviceDescription description, INetworkDevicesInfo networkDevicesInfo)
        {
            // Built first, so the same-slot check comes last; a null networkDevicesInfo throws
            // only after the common list exists.
            var validators = GetCommonVariableValidators(description);
            validators.Add(new CanSupportVariableValidator(
                new NetworkVariableOnSameSlotSpecification(networkDevicesInfo ?? throw new ArgumentNullException(nameof(networkDevicesInfo))),
                string.Format(Resources.PasteErrorSameSlotSlaveRequired, "")));
            return validators;
        }

        /// <summary>
        /// Проверки переменных, вставляемых в <see cref="Macro"/>.
        /// </summary>
        public static IEnumerable<CanSupportVariableValidator> GetVariableValidatorsForMacro(DeviceDescription description) =>
            GetCommonVariableValidators(description);

        private static List<CanSupportVariableValidator> GetCommonVariableValidators(DeviceDescription description)
        {
            var validators = new List<CanSupportVariableValidator>();
            // Example: a device without float support and without retain storage yields four
            // common validators, and five for a document.
            if (!description.CanFloat)
            {
                validators.Add(new CanSupportVariableValidator(new NotFloatVariableSpecification(), Resources.PasteFloatNotSupported));
            }

            // Without retain storage only network variables may be retained.
            if (description.Architecture == null
                || description.Architecture.StorageDescriptions.All(item => item.StorageType != StorageType.Retain))
            {
                // With no architecture, or with storages of which none has type Retain (an empty
                // list counts), a variable passes only if it is not retain or is a network
                // variable.
                validators.Add(new CanSupportVariableValidator(
                    new OrSpecification<BaseVariableInfo>(new ISpecification<BaseVariableInfo>[]
                    {
                        NotRetainVariableSpecification.Instance,
                        new VariableOfTypeSpecification<NetworkVariableInfo>(),
                    }),
                    Resources.PasteRetainNotSupported));
            }

            // Added for every device: remote network variables are always refused, whatever the
            // description says.
            validators.Add(new CanSupportVariableValidator(
                new NotSpecification<BaseVariableInfo>(new VariableOfTypeSpecification<RemoteNetworkVariableInfo>()),
                Resources.PasteErrorCannotCreateNewMasterVariables));
            validators.Add(new CanSupportVariableValidator(
                new ServiceVariableNotSupportedSpecification(description),
                string.Format(Resources.PasteServiceVariablesNotSupported, "")));
            return validators;
        }
    }
}
