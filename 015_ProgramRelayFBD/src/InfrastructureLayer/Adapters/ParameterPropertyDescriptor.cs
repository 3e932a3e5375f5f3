/*
 * Exposes one device parameter as a string property in a property grid. GetValue reads the stored
 * parameter string through the value converter. SetValue validates the input against the length or
 * range limits, shows a message on failure, and otherwise converts the corrected value back to a
 * string. It then raises ParameterValueChangedEvent while the model temporarily holds the new
 * string. Enum-pointer display types use the display converter for presentation.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Jalmenex.DeviceContainersVer2.ValueObjects;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Events;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    public class ParameterPropertyDescriptor : PropertyDescriptor
    {
        private readonly IParameterModel _parameterModel;
        private readonly TypeConverter _valueTypeConverter;
        private readonly ParameterType _parameterType;
        private readonly object _minValue;
        private readonly object _maxValue;
        private readonly TypeConverter _displayTypeConverter;
        private readonly IShowingMessage _showingMessage;
        private readonly ParameterValueChangedHandler _valueChangedHandler;

        public ParameterPropertyDescriptor(
            IParameterModel model,
            Attribute[] attributes,
            TypeConverter displayTypeConverter,
            TypeConverter valueTypeConverter,
            ParameterType parameterType,
            object minValue, object maxValue,
            IShowingMessage showingMessage,
            ParameterValueChangedHandler valueChangedHandler) : base(model.Name, attributes)
        {
            this._parameterModel = model;
            this._valueTypeConverter = valueTypeConverter ?? 
                                       throw new ArgumentNullException(nameof(valueTypeConverter));
            this._parameterType = parameterType;
            this._minValue = minValue;
            this._maxValue = maxValue;
            this._showingMessage = showingMessage;
            this._valueChangedHandler = valueChangedHandler;
            this._displayTypeConverter = displayTypeConverter;
        }

        public override bool CanResetValue(object component)
        {
            throw new NotSupportedException();
        }

        public override object GetValue(object component)
        {
            // The stored value is a string; the value converter turns it into the value the grid
            // shows.
            return _valueTypeConverter.ConvertFrom(_parameterModel.ParameterValue);
        }

        public override void ResetValue(object component)
        {
            throw new NotSupportedException();
        }

        public override void SetValue(object component, object value)
        {
            var validateResult = ValidateValue(value);
            if (!validateResult.IsSuccessful)
            {
                _showingMessage.ShowMessage(validateResult.Message, MessageBoxButtons.OK,
                    JalmenexSystemImages.Exclamation);
                return;
            }

            // ValidateValue returns a ValidationResultWithCorrectValue on every path, so this cast
            // holds.
            string valueStr = _valueTypeConverter.ConvertTo(((ValidationResultWithCorrectValue)validateResult).CorrectValue, typeof(string)) as string
                              ?? throw new InvalidOperationException();

            // The model holds the new string only while the handler runs. Afterwards the old value
            // is put back unless the handler set IsPinTypeChanged.
            object tempStoreValue = _parameterModel.ParameterValue;
            
            _parameterModel.ParameterValue = valueStr;

            ParameterValueChangedEvent changeEvent = 
                new ParameterValueChangedEvent(valueStr, _parameterModel.ParameterId);

            _valueChangedHandler.Handle(changeEvent);

            if (!changeEvent.IsPinTypeChanged)
            {
                _parameterModel.ParameterValue = tempStoreValue;
            }
        }

        public override bool ShouldSerializeValue(object component)
        {
            return false;
        }

        public override Type ComponentType
        {
            get { return _parameterModel.GetType(); }
        }

        public override bool IsReadOnly
        {
            get { return Attributes.Matches(ReadOnlyAttribute.Yes); }
        }

        public override Type PropertyType
        {
            //  любой параметр выдается в редакторе только как string. Что логично, ведь значение это строка 
            get { return typeof(string); }
        }

        /// <summary>
        /// Only display types of EnumValuePointer get the display converter, which presumably maps
        /// between stored values and listed names; every other type uses the default string
        /// converter.
        /// </summary>
        public override TypeConverter Converter
        {
            get
            {
                //  по входной строке в этом дескрипторе определим, нужно ли для отображения 
                //  этого параметра конвертировать значение из строки.
                return _parameterType.DisplayType.Type == typeof(EnumValuePointer) ?
                    _displayTypeConverter : base.Converter;
            }
        }

        private ValidationResult ValidateValue(object o)
        {
            try
            {
                // An enum-pointer value that already arrives as a uint is used as it is. Anything
                // else goes through the display converter, and a null result throws and is
                // reported through the default catch branch.
                object valueConvert = ( _parameterType.DisplayType.Type == typeof(EnumValuePointer) && o is uint) ?
                    o : _displayTypeConverter.ConvertFrom(o) 
                        ?? throw new InvalidOperationException();
                
                object correctValue = valueConvert;

                if (_parameterType.ValueType.Type == typeof(string))
                {
                    // String limit is TypeSize - 1 characters: TypeSize 16 allows 15 characters,
                    // and 16 are rejected.
                    int maxSize = _parameterType.TypeSize - 1;
                    if (correctValue.ToString().Length > maxSize)
                    {
                        return new ValidationResultWithCorrectValue(false, correctValue,
                            string.Format(Resources.CharactersCountsMustBeLess, maxSize));
                    }
                }
                else
                {
                    // Comparer.Default needs the value and both bounds to be comparable with each
                    // other. If the types differ, the exception goes to the default catch branch.
                    if (Comparer.Default.Compare(correctValue, _minValue) < 0 ||
                        Comparer.Default.Compare(correctValue, _maxValue) > 0)
                    {
                        return new ValidationResultWithCorrectValue(false, correctValue,
                            string.Format(Resources.ParameterValueMustBeInRange, _minValue, _maxValue));
                    }
                }

                return new ValidationResultWithCorrectValue(true, correctValue, null);
            }
            catch (Exception ex)
            {
                // GetBaseException reaches the innermost exception, so a parse error wrapped by a
                // TypeConverter is still classified by its real type. Argument-null, index and
                // overflow errors all become the range message.
                switch (ex.GetBaseException())
                {
                    case ArgumentNullException:
                    case IndexOutOfRangeException:
                    case OverflowException:
                        return new ValidationResultWithCorrectValue(false, o,
                            string.Format(Resources.ParameterValueMustBeInRange, _minValue, _maxValue));

                    case FormatException fex:
                        return new ValidationResultWithCorrectValue(false, o, fex.Message);

                    // Unclassified errors report the outer exception's message, not the base one.
                    default:
                        return new ValidationResultWithCorrectValue(false, o, ex.Message);
                }
            }
        }
    }
}
