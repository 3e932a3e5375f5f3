/*
 * Converts property-grid input into the value of a child property and keeps any failure in a field
 * instead of throwing, so it can be fetched later through Release. For an IValueProperty child,
 * TrySetValue checks the range, then the child is written back through the descriptor and a change
 * notice is raised against the main form. Other children are converted with Convert.ChangeType.
 * When something fails, the current child property is returned, converted to the property's type.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Threading;
using Jalmenex.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD {

    public class ValueTypeConverter : TypeConverter, IExceptionInterceptor {

        /// <summary>
        /// Holds the last conversion error; ConvertFrom sets it and Release takes it and clears it.
        /// </summary>
        private Exception? _exception;

        public override object ConvertFrom(ITypeDescriptorContext? context, CultureInfo? culture, object value) {
            object? childProperty = default;
            IValueProperty? valuePropertyEx = default;
            var propertyDescriptor = context!.PropertyDescriptor ?? throw new InvalidOperationException();
            if (context.Instance is PropertyBase propertyHolder) {
                childProperty = propertyHolder.GetChildProperty(context);
                try {
                    valuePropertyEx = childProperty as IValueProperty;
                    if (valuePropertyEx is not null) {
                        // A rejected value becomes an OverflowException, so the handler below
                        // reports it with MinValue and MaxValue.
                        if (!valuePropertyEx.TrySetValue(value)) {
                            throw new OverflowException(string.Format(Resources.FieldValueRangeBold, valuePropertyEx.MinValue, valuePropertyEx.MaxValue));
                        }

                        propertyDescriptor.SetValue(context.Instance, valuePropertyEx);
                        propertyHolder.OnPropertyChanged(Program.MainForm);
                        return valuePropertyEx;
                    } 
                        
                    return Convert.ChangeType(value, propertyDescriptor.PropertyType);
                    
                } catch (InvalidCastException ex) {
                    // For value properties the cast error is replaced by a message that states the
                    // accepted range; otherwise the original exception is kept.
                    _exception = valuePropertyEx is not null ? new InvalidCastException($"{Resources.String174}<br/><br/>{string.Format(Resources.String331, valuePropertyEx.GetRangeToString())}") : ex;
                } catch (Exception ex) when (ex is OverflowException or FormatException) {
                    _exception = valuePropertyEx is not null ? new InvalidOperationException(string.Format(Resources.FieldValueRangeBold, valuePropertyEx.MinValue, valuePropertyEx.MaxValue)) : ex;
                } catch (Exception ex) {
                    _exception = ex;
                }
            }

            // This is reached after any captured error, or when the instance is not a
            // PropertyBase, in which case childProperty is still null.
            return Convert.ChangeType(childProperty, propertyDescriptor.PropertyType);
        }

        /// <summary>
        /// Every source type is accepted here; ConvertFrom decides whether the input fits.
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext? context, Type? sourceType) => true;

        /// <summary>
        /// Interlocked.Exchange returns the pending error and resets it in one step, so each error
        /// is handed out only once.
        /// </summary>
        public Exception? Release() => Interlocked.Exchange(ref _exception, default);

    }

}
