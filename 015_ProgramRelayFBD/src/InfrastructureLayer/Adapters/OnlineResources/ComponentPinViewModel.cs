/*
 * Describes one pin of a component for display: its name, description, variable type and optional
 * array ranges. DisplayedType turns the type into text through the TypeConverter declared on Type,
 * using the current UI culture, and puts the first array range in front when there is one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineResources
{
	public class ComponentPinViewModel
	{
		#region Public Properties
		
		public string Name { get; init; }

		/// <summary>
		/// Browsable(false) hides the raw enum from property grids, leaving DisplayedType as the
		/// visible form.
		/// </summary>
		[System.ComponentModel.TypeConverter(typeof(EnumTypeConverter))]
		[System.ComponentModel.Browsable(false)]
		public VariableType Type { get; init; }
		public string Description { get; init; }

		public string DisplayedType
        {
			get 
            {
				// Reading the converter from the property descriptor picks up the
				// EnumTypeConverter attribute. Without a converter, the enum's ToString name is
				// used.
				var descriptor = System.ComponentModel.TypeDescriptor.GetProperties(this)["Type"];
				var converter = descriptor?.Converter;
				var convertedType = converter != null ? converter.ConvertTo(null, System.Globalization.CultureInfo.CurrentUICulture, Type, typeof(string)) as string : Type.ToString();
				return CreatePinTypeDescription(convertedType);
			}
		}
		
		[System.ComponentModel.Browsable(false)]
		public IReadOnlyList<ArrayRange> ArrayRanges { get; init; }
		
		#endregion

		private string CreatePinTypeDescription(string convertedType)
		{
			// Only the first range is shown. For example, StartIndex 0 and EndIndex 7 put "[0..7]
			// " before the type, and any further ranges do not appear.
			if (ArrayRanges != null && ArrayRanges.Any())
			{
				return $"[{ArrayRanges.FirstOrDefault().StartIndex}..{ArrayRanges.FirstOrDefault().EndIndex}] {convertedType}";
			}
			return convertedType;
		}
	}
}
