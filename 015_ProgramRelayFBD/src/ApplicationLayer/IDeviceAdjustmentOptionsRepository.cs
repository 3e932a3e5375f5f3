/*
 * Contract for a collection of model-info entries that can be added, listed, fetched singly by
 * type, removed by type or cleared.
 */
using System;
using System.Collections.Generic;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.DomainLayer;

namespace ProgramRelayFBD.ApplicationLayer
{
    public interface IDeviceAdjustmentOptionsRepository
    {
        void Add(IModelInfo modelInfo);
        void AddIfNotExistByType(IModelInfo model);
        IEnumerable<IModelInfo> GetAll();
        /// <summary>
        /// Returns the single entry of the given model type.
        /// </summary>
        TModel GetOnlyOneModel<TModel>() where TModel : IModelInfo;
        void RemoveAllByType<TModel>();
        void RemoveAllByType(Type modelType);
        void Clear();
    }
}
