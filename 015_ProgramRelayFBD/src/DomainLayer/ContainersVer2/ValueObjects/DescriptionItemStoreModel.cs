/*
 * Value object that holds a container name and a list of description node values. Equality covers
 * both, and the model converts to and from DescriptionItemSnapshot. ConcatenateNodeValues leaves
 * the instance unchanged and returns a new model in which the value for the same parameter and
 * property name is replaced. Of the IModelInfo members, only IsModified and ParentModelInfo work;
 * the others throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.DeviceContainersVer2;
using Jalmenex.DeviceContainersVer2.ValueObjects;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.ValueObjects 
{
	[Serializable]
	public sealed class DescriptionItemStoreModel : IModelInfo, IContainerModel
	{
		private readonly List<DescriptionNodeValue> _descriptionItemValues;
		private readonly string _containerName;

		public string ContainerName
		{
			get { return _containerName; }
		}

		public DescriptionItemStoreModel(string containerName, IEnumerable<DescriptionNodeValue> nodeValues)
		{
			if (containerName == null)
			{
				throw new ArgumentNullException("containerName");
			}

			_containerName = containerName;
			// Duplicates under DescriptionNodeValue equality are dropped. Keep in mind that Equals
			// later compares this list in order.
			_descriptionItemValues = nodeValues
				.Distinct()
				.ToList();
		}

		/// <summary>
		/// Unlike the other constructor, this one neither rejects a null name nor removes duplicate
		/// values.
		/// </summary>
		public DescriptionItemStoreModel(DescriptionItemSnapshot snapshot)
		{
			_containerName = snapshot.ContainerName;
			_descriptionItemValues = snapshot.NodeValues
				.Select(item =>
				{
					return new DescriptionNodeValue(item);
				})
				.ToList();
		}

		public DescriptionItemSnapshot CreateSnapshot()
		{
			return new DescriptionItemSnapshot(_containerName, _descriptionItemValues);
		}

		public override bool Equals(object obj)
		{
			var other = obj as DescriptionItemStoreModel;
			if (other == null)
			{
				return false;
			}

			return Equals(other);
		}

		private bool Equals(DescriptionItemStoreModel other)
		{
			// Order-sensitive: the same values in a different order make two models unequal.
			return string.Equals(_containerName, other._containerName) &&
			       _descriptionItemValues.SequenceEqual(other._descriptionItemValues);
		}

		public override int GetHashCode()
		{
			// Folds the name first, then each value in list order, using seed 17 and multiplier
			// 31, which matches the order-sensitive Equals. For a name hash h and one value hash
			// v, the result is (17*31+h)*31+v, wrapping on overflow.
			var hashItems = new object[] {_containerName, }
        .Concat(_descriptionItemValues)
        .Cast<object>();

	        var hashCode = 17;

	        foreach (var item in hashItems)
	        {
		        hashCode = unchecked(hashCode * 31 + (item == null ? 0 : item.GetHashCode()));
	        }

	        return hashCode;
        }

		public static bool operator ==(DescriptionItemStoreModel left, DescriptionItemStoreModel right)
		{
			// With two arguments this resolves to object.Equals, which handles identity and nulls
			// before calling the override.
			return Equals(left, right);
		}

		public static bool operator !=(DescriptionItemStoreModel left, DescriptionItemStoreModel right)
		{
			return !Equals(left, right);
		}

		#region IContainerModel

		public IEnumerable<DescriptionNodeValue> GetValues()
		{
			// Returns the internal list itself, not a copy.
			return _descriptionItemValues;
		}

		public IContainerModel ConcatenateNodeValues(DescriptionNodeValue descriptionNodeValue)
		{
			// An exact duplicate produces a new model with the same values.
			var exist = GetValues().Any(item => item.Equals(descriptionNodeValue));
			if (exist)
			{
				return new DescriptionItemStoreModel(_containerName, GetValues().ToList());
			}
			
			var descriptionNodeValues = GetValues().ToList();
			// Otherwise, a value with the same ParameterId and the same PropertyName (ignoring
			// case) is removed, and the new value is appended at the end. For example, adding
			// (p1,"x") to [(p1,"X"),(p2,"Y")] gives [(p2,"Y"),(p1,"x")].
			var valueExitting = descriptionNodeValues.FirstOrDefault(item =>
				item.ParameterId == descriptionNodeValue.ParameterId &&
				String.Equals(item.PropertyName, descriptionNodeValue.PropertyName, StringComparison.OrdinalIgnoreCase));

			if (valueExitting != null)
			{
				descriptionNodeValues.Remove(valueExitting);
			}

			descriptionNodeValues.Add(descriptionNodeValue);

			return new DescriptionItemStoreModel(_containerName, descriptionNodeValues);
		}
		#endregion

		#region IModelInfo

		/// <summary>
		/// Not serialized, so it is false after deserialization.
		/// </summary>
		[field: NonSerialized]
		public bool IsModified { get; set; }

		public IModelInfo ParentModelInfo
		{
			get { return null; }
		}

		public INodeContainer CreateNodeContainer(IModuleHost host)
		{
			throw new NotSupportedException();
		}

		public IList<IModelInfo> GetModelChildren()
		{
			throw new NotSupportedException();
		}

		public IEnumerable<IParameter> GetDeviceParameters(IDeviceParameterFactory parameterFactory)
		{
			throw new NotSupportedException();
		}
		#endregion
	}
}
