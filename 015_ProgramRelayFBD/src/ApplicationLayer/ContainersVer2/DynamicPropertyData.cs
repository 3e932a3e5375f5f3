/*
 * Immutable record of one device parameter's data: its model, display, catalog and container
 * names, description and read-only flag. It also holds separate converters for display and for
 * value, the parameter type, bounds, the owning device instance id and the input/output
 * description.
 */
using System;
using System.ComponentModel;
using Jalmenex.DeviceContainersVer2.ValueObjects;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay.ContainersVer2.InputOutputDescriptions;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
	public class DynamicPropertyData
	{
		public IParameterModel ParameterModel { get; }
		public string DisplayName { get; }
		public string CatalogName { get; }
		public string Description { get; }
		public bool IsReadOnly { get; }
		public TypeConverter DisplayTypeConverter { get; }
		public TypeConverter ValueTypeConverter { get; }
		public string ContainerName { get; }
		public ParameterType ParameterType { get; }
		/// <summary>
		/// Bounds are typed as object, so their runtime type is whatever the caller supplied; this
		/// class never compares them.
		/// </summary>
		public object MinValue { get; }
		public object MaxValue { get; }
		public Guid DeviceInstanceUId { get; }
		public InputOutputDescription InputOutputDescription { get; }

		/// <summary>
		/// Copies each argument into its get-only property without validation, so nulls are stored
		/// as given and nothing changes afterwards.
		/// </summary>
		public DynamicPropertyData(
			IParameterModel parameterModel, 
			string displayName, 
			string catalogName, 
			string description, 
			bool isReadOnly, 
			TypeConverter displayTypeConverter, 
			TypeConverter valueTypeConverter,
			string containerName,
			ParameterType parameterType,
			object minValue, 
			object maxValue,
			Guid deviceInstanceUId, 
			InputOutputDescription inputOutputDescription)
		{
			ParameterModel = parameterModel;
			DisplayName = displayName;
			CatalogName = catalogName;
			Description = description;
			IsReadOnly = isReadOnly;
			DisplayTypeConverter = displayTypeConverter;
			ValueTypeConverter = valueTypeConverter;
			ContainerName = containerName;
			ParameterType = parameterType;
			MinValue = minValue;
			MaxValue = maxValue;
			DeviceInstanceUId = deviceInstanceUId;
			InputOutputDescription = inputOutputDescription;
		}
		
	}
}
