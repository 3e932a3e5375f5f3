/*
 * Wraps a DeviceDescription for display and search: attributed properties expose the name and
 * combined input and output counts, and hide the image and the descriptor from browsing. Filter
 * matches a normalized search text against a normalized name computed once in the constructor. Two
 * wrappers are equal when both name and Id match.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Text.RegularExpressions;
using Jalmenex.GeneralResources;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.Helper
{
	public sealed class DeviceDescriptionDecorator
	{
		private readonly DeviceDescription _descriptor;
		private readonly string _filterableName;

		public DeviceDescriptionDecorator(DeviceDescription descriptor)
		{
			_descriptor = descriptor ?? throw new ArgumentNullException("descriptor");
			_filterableName = ToFilterableName(Name);
		}

		[MultilingualDisplayName("DeviceString")]
		public string Name
		{
			get
			{
				return _descriptor.Name;
			}
		}
		[MyDisplayName("Inputs")]
		public string Input
		{
			get
			{
				// Discrete and analogue counts are summed, so 8 discrete and 4 analogue inputs
				// show as "12".
				return (_descriptor.InputCount + _descriptor.AnalogueInputCount).ToString();
			}
		}
		[MyDisplayName("Outputs")]
		public string Output
		{
			get
			{
				return (_descriptor.OutputCount + _descriptor.AnalogueOutputCount).ToString();
			}
		}

		[Browsable(false)]
		public string Image
		{
			get
			{
				return _descriptor.Image;
			}
		}
		[Browsable(false)]
		public DeviceDescription Descriptor
		{
			get
			{
				return _descriptor;
			}
		}

		public bool Filter(string criteria)
		{
			string filterable = ToFilterableName(criteria);
			// Regex.Match searches anywhere in the name, so the criterion works as a substring
			// match.
			System.Text.RegularExpressions.Match m = Regex.Match(_filterableName, RegexFilter(filterable));
			return m.Success;
		}

		/// <summary>
		/// Each digit and each of the two listed character codes becomes a character class that
		/// also accepts the other characters in the format string, so the criterion "12" also
		/// matches "x2".
		/// </summary>
		private string RegexFilter(string criteria)
		{
			var sb = new StringBuilder();
			char[] chars = criteria.ToCharArray();
			foreach (char c1 in chars)
			{
				if (char.IsDigit(c1) || c1 == 1088 || c1 == 1082)
				{
					sb.Append(string.Format("[{0},xх]", c1));
				}
				else
				{
					sb.Append(c1);
				}
			}
			return sb.ToString();
		}

		public override bool Equals(object obj)
		{
			var other = obj as DeviceDescriptionDecorator;
			return other != null
			       && other.Name == Name
			       && other._descriptor.Id == _descriptor.Id;
		}

		public override int GetHashCode()
		{
			return Name.GetHashCode() ^ _descriptor.Id.GetHashCode();
		}

		/// <summary>
		/// Lowercases the text and drops every run of characters outside the pattern's letter
		/// ranges and digits, so "Relay-12 A" becomes "relay12a".
		/// </summary>
		private string ToFilterableName(string value)
		{
			return Regex.Replace(value.ToLower(), "[^a-zа-я0-9]+", "");
		}
	}
}
