/*
 * Value object that wraps one integer address; two nodes are equal when their addresses are equal,
 * and any int is accepted, negatives included.
 */
using System.Collections.Generic;
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Master
{
    internal sealed class MasterContainerNode : ValueObject<MasterContainerNode>
    {
        public int Address { get; }

        public MasterContainerNode(int address)
        {
            Address = address;
        }

        protected override IEnumerable<object> GetEqualityAttributes()
        {
            yield return Address;
        }
    }
}
