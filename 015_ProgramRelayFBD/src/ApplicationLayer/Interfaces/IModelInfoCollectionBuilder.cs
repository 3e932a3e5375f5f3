/*
 * A fluent builder whose Add methods return the concrete ModelInfoCollectionBuilder, so chained
 * calls leave the interface type; Build yields a List of IModelInfo.
 */
using System.Collections.Generic;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.DomainLayer.Factories;

namespace ProgramRelayFBD.ApplicationLayer.Interfaces;

public interface IModelInfoCollectionBuilder
{
    ModelInfoCollectionBuilder AddDataTimeModel(Device device);
    ModelInfoCollectionBuilder AddScreenModel();
    ModelInfoCollectionBuilder AddAlgorithmPropertiesModel();
    ModelInfoCollectionBuilder AddContainersVer2DeviceModel(DrawingDocument projectDocument);
    List<IModelInfo> Build();
}
