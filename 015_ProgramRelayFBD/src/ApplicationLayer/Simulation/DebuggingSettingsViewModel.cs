/*
 * View model offered as a selectable element that returns itself as its property object, exposing
 * the simulation display options: value background highlighting, the background colour and the
 * number format. The background flag lives in ConfigApplication.Instance and the colour in
 * Program.MainForm, so both are shared by every instance, while the format is kept per instance.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Simulation;
using ProgramRelayFBD.Properties;
using Color = System.Drawing.Color;

namespace ProgramRelayFBD.ApplicationLayer.Simulation
{
	public sealed class DebuggingSettingsViewModel : ISelectableElement
	{
		private FormatValue _formatValue;

		#region Implementation of ISelectableElement

		[Browsable(false)]
		public string Title
		{
			get { return Resources.TitleProject; }
		}

		public object GetSelectableElementProperty()
		{
			return this;
		}

		#endregion

		#region Запуск и работа с отладкой схемы

		[MyCategory("String207")]
		[MyDisplayName("String206")]
		[MyDescription("String208")]
		[TypeConverter(typeof(BooleanTypeConverter))]
		public bool IsChangeBackgroundValue
		{
			get { return ConfigApplication.Instance.IsChangedBackgroundValue; }
			set
			{
				// Events fire only on an actual change, so assigning the current value again
				// raises nothing.
				if(ConfigApplication.Instance.IsChangedBackgroundValue == value)
					return;

				ConfigApplication.Instance.IsChangedBackgroundValue = value;

				FireBackgroundValueChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// A ShouldSerialize method returning false tells the component model that the value is
		/// never persisted or shown as changed from its default; the other two properties follow
		/// the same rule.
		/// </summary>
		private bool ShouldSerializeIsChangeBackgroundValue()
		{
			return false;
		}

		public event EventHandler BackgroundValueChanged;

		[MyCategory("String207")]
		[MyDisplayName("String209")]
		[Editor(typeof(ColorEditor), typeof(UITypeEditor))]
		public ValuePropertyColor ColorBackgroundValue
		{
			// Unlike the other two options, setting the colour raises no event here.
			get { return Program.MainForm.ColorBackgroundValue; }
			set { Program.MainForm.ColorBackgroundValue = value; }
		}

		private bool ShouldSerializeColorBackgroundValue()
		{
			return false;
		}

		[MyCategory("String215")]
		[MyDisplayName("String216")]
		[MyDescription("String218")]
		[TypeConverter(typeof(EnumTypeConverter))]
		public FormatValue FormatValue
		{
			get { return _formatValue; }
			set
			{
				if(_formatValue.Equals(value))
					return;

				_formatValue = value;
				FireFormatValueChanged(EventArgs.Empty);
			}
		}

		public event EventHandler FormatValueChanged;

		private bool ShouldSerializeFormatValue()
		{
			return false;
		}

		private void FireBackgroundValueChanged(EventArgs args)
		{
			// Copying the delegate to a local before the null check keeps a handler removed in
			// between from causing a call on null.
			EventHandler handler = BackgroundValueChanged;
			if(handler != null)
				handler(this, args);
		}

		private void FireFormatValueChanged(EventArgs args)
		{
			EventHandler handler = FormatValueChanged;
			if(handler != null)
				handler(this, args);
		}

		#endregion
	}
}
