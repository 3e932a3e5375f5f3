/*
 * Scheme check rule for devices with separate discrete-input and coil network storages. For each
 * network reading element, it picks the coil range for writing elements and the discrete input
 * range otherwise. It then passes the variable and that range to the shared bounds check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.SchemeAnalyzer
{
    internal class SeparatedNetStorageVariableCheckRule : NetStorageVariableCheckRule
    {
        private readonly StorageDescription _inputStorage;
        private readonly StorageDescription _outputStorage;

        public SeparatedNetStorageVariableCheckRule(
            IEnumerable<StorageDescription> storages,
            BaseRule nextRule = null)
            : base(nextRule)
        {
            if (storages == null)
            {
                throw new ArgumentNullException(nameof(storages));
            }

            var variableStorages = storages.ToList();
            // Exactly two storages are required. The Single calls below then need one of each
            // type, so two storages of the same type throw InvalidOperationException.
            if (variableStorages.Count() != 2)
            {
                throw new ArgumentException();
            }

            _inputStorage = variableStorages.Single(s => s.StorageType == StorageType.DiscreteInput);
            _outputStorage = variableStorages.Single(s => s.StorageType == StorageType.Coil);
        }

        internal override void ExecuteRule(Element element)
        {
            var elementNetReading = element as ElementNetReading;
            if (elementNetReading == null)
            {
                return;
            }

            // Single throws unless the element reports exactly one variable descriptor. A
            // non-network descriptor skips the check.
            var networkVariable = elementNetReading.GetVariableDescriptors().Single() as NetworkVariableInfo;
            if (networkVariable == null)
            {
                return;
            }

            var storageDescription = element is ElementNetWriting ? _outputStorage : _inputStorage;
            storageDescription.GetRegisterRange(out int start, out int length);

            CheckIfWithinStorageBounds(element, networkVariable, start, length);
        }
    }
}
