// Stands in for WPF's data binding, documents and XAML reader (PresentationFramework: Binding,
// IValueConverter, FlowDocument, Hyperlink, XamlReader, IStyleConnector): a binding keeps its path
// and no binding engine runs; XamlReader.Parse makes the empty FlowDocument that a flow-document
// text names, as nothing would render its content.
using System.IO;
using System.Xml;

namespace System.Windows.Data
{
    public abstract class BindingBase
    {
    }

    public class Binding : BindingBase
    {
        public Binding()
        {
        }

        public Binding(string path)
        {
            Path = new PropertyPath(path);
        }

        public PropertyPath Path { get; set; }
    }

    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, Globalization.CultureInfo culture);

        object ConvertBack(object value, Type targetType, object parameter, Globalization.CultureInfo culture);
    }
}

namespace System.Windows.Documents
{
    public class FlowDocument : DependencyObject
    {
    }

    public class Hyperlink : DependencyObject
    {
        public static readonly RoutedEvent RequestNavigateEvent =
            new RoutedEvent("RequestNavigate", typeof(Navigation.RequestNavigateEventHandler), typeof(Hyperlink));
    }
}

namespace System.Windows.Navigation
{
    public class RequestNavigateEventArgs : RoutedEventArgs
    {
        public RequestNavigateEventArgs(Uri uri, string target)
        {
            Uri = uri;
        }

        public Uri Uri { get; }
    }

    public delegate void RequestNavigateEventHandler(object sender, RequestNavigateEventArgs e);
}

namespace System.Windows.Markup
{
    public interface IStyleConnector
    {
        void Connect(int connectionId, object target);
    }

    public class XamlReader
    {
        public static object Parse(string xamlText)
        {
            using (var reader = XmlReader.Create(new StringReader(xamlText)))
            {
                reader.MoveToContent();
                if (reader.LocalName == nameof(Documents.FlowDocument))
                {
                    return new Documents.FlowDocument();
                }

                throw new NotSupportedException("The WPF stand-in reads only flow documents, not " + reader.LocalName + ".");
            }
        }
    }
}
