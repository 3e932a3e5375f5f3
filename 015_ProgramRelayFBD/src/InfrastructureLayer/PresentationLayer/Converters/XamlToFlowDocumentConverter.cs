using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Markup;

namespace ProgramRelayFBD.InfrastructureLayer.PresentationLayer.Converters;

/// <summary>
/// Shows the message of a popup, the XAML of a flow document made from its HTML text.
/// </summary>
public sealed class XamlToFlowDocumentConverter : IValueConverter
{
    public object? Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
        value is string xaml && xaml.Length > 0 ? (FlowDocument)XamlReader.Parse(xaml) : null;

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
