/*
 * A domain event that carries no data; subscribers can tell only its type.
 */
using Jalmenex.General;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Events
{
    public sealed class ReferenceFromContainerDiscovered : DomainEvent
    {
    }
}
