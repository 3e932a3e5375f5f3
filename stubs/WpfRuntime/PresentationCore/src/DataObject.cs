// Stands in for WPF's data object and pasting (PresentationCore: DataFormats, IDataObject,
// DataObject, DataObjectPastingEventArgs): an element keeps its pasting handlers, and a handler
// reads the pasted data and may cancel the paste.
namespace System.Windows
{
    public static class DataFormats
    {
        public static readonly string UnicodeText = "UnicodeText";
    }

    public interface IDataObject
    {
        object GetData(string format);

        bool GetDataPresent(string format);
    }

    public sealed class DataObject
    {
        private static readonly RoutedEvent PastingEvent =
            new RoutedEvent("Pasting", typeof(DataObjectPastingEventHandler), typeof(DataObject));

        private DataObject()
        {
        }

        /// <summary>
        /// An element that is not a UIElement throws InvalidCastException here, where WPF also
        /// takes ContentElement and UIElement3D.
        /// </summary>
        public static void AddPastingHandler(DependencyObject element, DataObjectPastingEventHandler handler)
        {
            ((UIElement)element).AddHandler(PastingEvent, handler);
        }

        public static void RemovePastingHandler(DependencyObject element, DataObjectPastingEventHandler handler)
        {
            ((UIElement)element).RemoveHandler(PastingEvent, handler);
        }
    }

    public abstract class DataObjectEventArgs : RoutedEventArgs
    {
        public bool CommandCancelled { get; private set; }

        public void CancelCommand()
        {
            CommandCancelled = true;
        }
    }

    public sealed class DataObjectPastingEventArgs : DataObjectEventArgs
    {
        /// <summary>
        /// isDragDrop and formatToApply are dropped, where WPF keeps them as IsDragDrop and
        /// FormatToApply.
        /// </summary>
        public DataObjectPastingEventArgs(IDataObject dataObject, bool isDragDrop, string formatToApply)
        {
            DataObject = dataObject;
        }

        public IDataObject DataObject { get; }
    }

    public delegate void DataObjectPastingEventHandler(object sender, DataObjectPastingEventArgs e);
}
