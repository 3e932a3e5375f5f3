/*
 * Value object that pairs a name with an input number restricted to 8 through 15; equality
 * compares both, so the same number under a different name is a different interface.
 */
using System;
using System.Collections.Generic;
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Master
{
    internal sealed class DeviceInterface : ValueObject<DeviceInterface>
    {
        public string Name { get; }
        public int InputNumber { get; }

        public DeviceInterface(string name, int inputNumber)
        {
            // Numbers outside 8..15, such as 7 or 16, throw before anything is stored; the name is
            // stored as given.
            if ((inputNumber >= 8) && (inputNumber <= 15))
            {
                Name = name;
                InputNumber = inputNumber;
            }
            else
            {
                throw new ArgumentOutOfRangeException(nameof(inputNumber));
            }
        }

        protected override IEnumerable<object> GetEqualityAttributes()
        {
            yield return Name;
            yield return InputNumber;
        }
    }
}
