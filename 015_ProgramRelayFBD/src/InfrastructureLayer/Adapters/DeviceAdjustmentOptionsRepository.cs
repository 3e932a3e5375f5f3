/*
 * Keeps an in-memory list of device adjustment models that can be added, queried and removed by
 * type. Some methods compare exact runtime types and others also match derived types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.ApplicationLayer;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
	public class DeviceAdjustmentOptionsRepository : IDeviceAdjustmentOptionsRepository
	{
		private readonly List<IModelInfo> _modelInfos;

		public DeviceAdjustmentOptionsRepository()
		{
			_modelInfos = new List<IModelInfo>();
		}

		/// <summary>
		/// Does not check for duplicates; AddIfNotExistByType is the guarded variant.
		/// </summary>
		public void Add(IModelInfo modelInfo)
		{
			_modelInfos.Add(modelInfo);
		}

		public void AddIfNotExistByType(IModelInfo model)
		{
			Type modelType = model.GetType();
			// Compares exact runtime types, so an instance of a subclass does not count as already
			// present.
			if (!_modelInfos.Any(item => item.GetType() == modelType))
			{
				_modelInfos.Add(model);
			}
		}

		public IEnumerable<IModelInfo> GetAll()
		{
			// Returns the backing list itself, not a copy, so later changes to the repository show
			// through it.
			return _modelInfos;
		}

		public TModel GetOnlyOneModel<TModel>() where TModel : IModelInfo
		{
			// Returns default when no model of that type exists; throws when more than one does.
			return _modelInfos.OfType<TModel>().SingleOrDefault();
		}

		public void RemoveAllByType<TModel>()
		{
			// Uses "is", so models of derived types are removed too, unlike the Type overload,
			// which removes exact matches only.
			_modelInfos.RemoveAll(item => item is TModel);
		}

		public void RemoveAllByType(Type modelType)
		{
			_modelInfos.RemoveAll(item => item.GetType() == modelType);
		}

		public void Clear()
		{
			_modelInfos.Clear();
		}
	}
}
