/*
 * Keeps a variable's mapping parameter in step with changes to the variable. A type change
 * converts the stored minimum and maximum to the new type, stores the result and refreshes the
 * presenter. A default value change is checked against the stored bounds; if it falls outside
 * them, a message is shown and the event is marked canceled.
 */
using System;
using System.Windows.Forms;
using DomainTemplates;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Events;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.Properties;
using VariableTypeChangedEvent = Jalmenex.ProgrammableRelay.Events.VariableTypeChangedEvent;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.VariableTable.MappingParameters
{
	public sealed class VariableEventsHandler : IDomainEventHandler<VariableTypeChangedEvent>, IDomainEventHandler<VariableDefaultValueChangedEvent>
	{
		private readonly IMappingParameterPresenter _presenter;
		private readonly IMappingParameterRepository _mappingParameterRepository;
		private readonly IShowingMessage _showingMessage;

		public VariableEventsHandler(IMappingParameterPresenter presenter, IMappingParameterRepository mappingParameterRepository,
			IShowingMessage showingMessage)
		{
			_presenter = presenter ?? throw new ArgumentNullException(nameof(presenter));
			_mappingParameterRepository = mappingParameterRepository ?? throw new ArgumentNullException(nameof(mappingParameterRepository));
			// Not null-checked, unlike the other dependencies; it is used only when a default
			// value is out of range.
			_showingMessage = showingMessage;
		}

		public void Handle(VariableTypeChangedEvent @event)
		{
			var newVariableType = @event.NewValue;
			// Variables without a mapping parameter are ignored.
			var mappingParameter = _mappingParameterRepository.LoadByVariableUniqueId(@event.VariableInfoGuid);
			if (mappingParameter == null)
			{
				return;
			}

			mappingParameter.ChangeVariableTypeWithMappingTypeCorrection(newVariableType);

			// Null bounds stay null. A bound that fails to convert is replaced by the new type's
			// own bound. For example, -5 converted to UnsignedInt overflows uint, so
			// GetMinValueByDataType supplies the minimum.
			if (mappingParameter.MinValue != null)
			{
				mappingParameter.MinValue = ConvertValueByVariableType(mappingParameter.MinValue, newVariableType, out var minValue)
					? minValue
					: MappingParameter.GetMinValueByDataType(newVariableType);
			}

			if (mappingParameter.MaxValue != null)
			{
				mappingParameter.MaxValue = ConvertValueByVariableType(mappingParameter.MaxValue, newVariableType, out var maxValue)
					? maxValue
					: MappingParameter.GetMaxValueByDataType(newVariableType);
			}

			// Stored before the presenter is updated, so the view is refreshed from the saved
			// state.
			_mappingParameterRepository.Store(@event.VariableInfoGuid, mappingParameter);
			_presenter.UpdateMappingTypeCollection(newVariableType, @event.VariableInfoGuid);
			_presenter.UpdateViewModel(mappingParameter, @event.VariableInfoGuid);
		}

		public void Handle(VariableDefaultValueChangedEvent ev)
		{
			void Cancel(string message)
			{
				_showingMessage.ShowMessage(message, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation);
				ev.Canceled = true;
			}

			var mappingParameter = _mappingParameterRepository.LoadByVariableUniqueId(ev.VariableInfoUId);
			if (mappingParameter == null)
			{
				return;
			}

			// The checks are independent: a value outside both bounds shows two messages, and both
			// set Canceled.
			if (IsMinValueMoreDefault(ev.DefaultValue, mappingParameter.MinValue))
			{
				Cancel(Resources.DefaultValueLessMinimum);
			}

			if (IsMaxValueLessDefault(ev.DefaultValue, mappingParameter.MaxValue))
			{
				Cancel(Resources.DefaultValueMoreMaximum);
			}
		}

		/// <summary>
		/// Uses Convert.ChangeType, so a fractional value becomes a rounded integer: 3.7 converted
		/// to UnsignedInt gives 4. Exceptions of kinds other than the three listed are not caught.
		/// </summary>
		private static bool ConvertValueByVariableType(object value, VariableType variableType, out object result)
		{
			// Only unsigned and float types map here; any other type throws NotSupportedException,
			// which the catch below takes as a value that does not convert, so the type's own bound
			// is used.
			Type GetTypeByVariableType(VariableType type) => type switch
				{
					VariableType.UnsignedLong or VariableType.UnsignedInt => typeof(uint),
					VariableType.Float => typeof(float),
					_ => throw new NotSupportedException(),
				};

			try
			{
				result = Convert.ChangeType(value, GetTypeByVariableType(variableType));
				return true;
			}
			catch (Exception ex) when (ex is FormatException or OverflowException or NotSupportedException)
			{
			}

			result = null;
			return false;
		}

		/// <summary>
		/// True only when min is set and the default is IComparable and sorts below it. A null
		/// default never cancels.
		/// </summary>
		private static bool IsMinValueMoreDefault(object defaultValue, object min)
		{
			if (min == null)
			{
				return false;
			}

			return defaultValue is IComparable cDefault && cDefault.CompareTo(min) < 0;
		}

		/// <summary>
		/// Mirror of the minimum check: true only when the default sorts above a set maximum.
		/// </summary>
		private static bool IsMaxValueLessDefault(object defaultValue, object max)
		{
			if (max == null)
			{
				return false;
			}

			return defaultValue is IComparable cDefault && cDefault.CompareTo(max) > 0;
		}
	}
}
