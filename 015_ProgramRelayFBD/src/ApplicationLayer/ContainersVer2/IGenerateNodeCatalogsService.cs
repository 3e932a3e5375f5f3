/*
 * Generates catalogs of description item nodes for a program, drawing parameter descriptors from
 * the given repository.
 */
using Jalmenex.ProgrammableRelay;
using Jalmenex.DeviceContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using System.Collections.Generic;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    public interface IGenerateNodeCatalogsService
    {
        IEnumerable<DescriptionItem> Generate(IParameterDescriptorRepository parameterDescriptorRepo, ProgramCode program);
    }
}
