using System;
using System.ComponentModel;
using System.Globalization;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD;

/// <summary>
/// Класс для быстрого редактирования свойства.
/// <para>
/// Пример использования:
/// <code>
/// [TypeConverter(typeof(EditablePropertyTypeConverter))]
/// [Editor(typeof(PropertyEditor), typeof(UITypeEditor))]
/// </code>
/// </para>
/// </summary>
/// <seealso cref="TypeConverter" />
internal sealed class EditablePropertyTypeConverter: TypeConverter
{
    /// <summary> Показывает, может ли объект данного типа быть преобразован в другой тип, используя заданный контекст. </summary>
    /// <param name="context">
    /// Контекст форматирования, в котором дополнительная информация о контексте может быть
    /// предоставлена. Это может быть <c>null</c>.
    /// </param>
    /// <param name="destinationType">Тип, преобразованию в который подлежат данные.</param>
    /// <returns>
    /// Значение <c>true</c>, если этот преобразователь может выполнить необходимое преобразование;
    /// в противном случае - false.
    /// </returns>
    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        => destinationType == typeof(string) || base.CanConvertTo(context, destinationType);

    /// <summary> Преобразует заданное значение в новый тип. </summary>
    /// <param name="context">
    /// Контекст форматирования, в котором дополнительная информация о контексте. Это может быть
    /// <c>null</c>.
    /// </param>
    /// <param name="culture">
    /// Текущий язык. Если значение параметра - <c>null</c>, используется текущий язык.
    /// </param>
    /// <param name="value">Значение, которое должно быть преобразовано.</param>
    /// <param name="destinationType">Тип, в который <paramref name="value"/> должен быть преобразован.</param>        
    /// <returns>
    /// Новый объект типа <paramref name="destinationType"/>, представляющий преобразованное
    /// значение объекта <paramref name="value"/>.
    /// </returns>
    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
        // Ничего не меняем
        return destinationType != typeof(string)
            ? base.ConvertTo(context, culture, value, destinationType)
            : Resources.EditPropertyValue;
    }
}
