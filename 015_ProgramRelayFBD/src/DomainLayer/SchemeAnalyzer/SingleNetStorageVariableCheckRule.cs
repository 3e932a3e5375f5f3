/*
 * Scheme check rule for devices with one network storage. It takes the discrete input range from
 * the given storages. It then checks each network reading element's single network variable
 * against that range through the shared bounds check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.SchemeAnalyzer
{
    internal class SingleNetStorageVariableCheckRule : NetStorageVariableCheckRule
    {
        private readonly StorageDescription _storageDescription;

        public SingleNetStorageVariableCheckRule(
            IEnumerable<StorageDescription> netStorages,
            BaseRule nextRule = null)
            : base(nextRule)
        {
            StorageDescription[] storageDescriptions = netStorages.ToArray() ?? 
                                                       throw new ArgumentNullException(nameof(netStorages));
            // Exactly one discrete input storage must be present. Storages of other types are
            // ignored, and none or several discrete inputs throw InvalidOperationException.
            _storageDescription = storageDescriptions.Single(s => s.StorageType == StorageType.DiscreteInput) ??
                                  throw new ArgumentNullException(nameof(netStorages));
        }

        internal override void ExecuteRule(Element element)
        {
            ElementNetReading elementNetReading = element as ElementNetReading;
            if (elementNetReading == null)
            {
                return;
            }

            // An element with other than one descriptor makes Single throw. A non-network
            // descriptor is skipped without checking.
            var networkVariable = elementNetReading.GetVariableDescriptors().Single() as NetworkVariableInfo;
            if (networkVariable == null)
            {
                return;
            }

            _storageDescription.GetRegisterRange(out int start, out int length);

            CheckIfWithinStorageBounds(element, networkVariable, start, length);
        }
    }
}
