/*
 * Extension helpers for the diagram editor and its data. The ConvertToNewType overloads reset a
 * value's range for a new variable type and pass each value through ConvertByVariableType, which
 * converts it and clamps it to the maximum. RecreateConnection gets a factory from
 * GetConnectorFactory and builds its point path either from scratch or through
 * ProlongConnectorToPorts. ConnectTo, GetBounds and GetInternalConnectors work on diagram
 * geometry. The rest are small utilities: a delayed task, a walk over the control tree, image
 * comparison, validation chaining and reordering dictionary entries.
 */
using static ProgramRelayFBD.Connector;
using Nevron.Diagram;
using Nevron.Dom;
using Nevron.GraphicsCore;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Containers;
using Jalmenex.ProgrammableRelay.ContainersVer2;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Exceptions;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.Macroes;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.Models;
using ProgramRelayFBD.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using ValidationResult = System.ComponentModel.DataAnnotations.ValidationResult;
using System.Drawing;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace ProgramRelayFBD
{
    internal static partial class ExtensionMethods
    {
        public static IEnumerable<ParameterLocation> GetContainerParameterPaths(this IEnumerable<InOutDescription> intOutDescriptions)
        {
            // Distinct uses ParameterLocation equality, so descriptions that map to the same
            // location yield it only once.
            return intOutDescriptions.Select(item => item.CreateContainerParameterLocation()).Distinct();
        }

        /// <summary>
        /// Returns a task that is not yet started; the timer starts it on the given scheduler after
        /// the delay in milliseconds, so awaiting the result waits for both the delay and the
        /// callback.
        /// </summary>
        internal static Task Delay(this TaskScheduler scheduler, int delay, Action callback)
        {
            var task = new Task(callback);
            // Declared before the timer is assigned so that the timer callback can capture the
            // variable and dispose of the timer it runs in.
            var timer = default(Timer);

            // A period of -1 makes the timer fire once, so the task is started a single time.
            timer = new Timer(state =>
            {
                try
                {
                    timer.Dispose();
                    task.Start(scheduler);
                }
                catch (ObjectDisposedException)
                {
                    // ignored
                }
            }, null, delay, -1);

            return task;
        }

        internal static void SetStrokeColorFromVariableType(this IEnumerable<NMyStyle> styles, VariableType lineType)
        {
            // The target colour is worked out once and shared by every style that needs a new
            // stroke.
            var color = NativeMethods.GetColorFromVariableType(lineType);

            // Only styles with no stroke, or whose current or default stroke colour differs from
            // the target, get a new stroke; the rest are left alone.
            foreach (var item in styles.Select(item => new { item, strokeStyle = item.StrokeStyle })
                                       .Where(entry => entry.strokeStyle == null || !Equals(entry.strokeStyle.Color, color) || !Equals(entry.item.DefaultStrokeStyle.Color, color))
                                       .Select(entry => entry.item))
            {
                // One new NStrokeStyle instance is assigned to both StrokeStyle and
                // DefaultStrokeStyle.
                var strokeStyle = new NStrokeStyle(color);
                item.StrokeStyle = strokeStyle;
                item.DefaultStrokeStyle = strokeStyle;
            }
        }

        /// <summary>
        /// Sets MinValue and MaxValue for the new type, then converts Value. getMaximum can lower
        /// the upper bound; when it is absent or returns null, the type's own maximum is used. Only
        /// the upper bound is enforced on Value; MinValue is only recorded.
        /// </summary>
        public static void ConvertToNewType(this IValueProperty value, VariableType type, Func<VariableType, object> getMaximum = null)
        {
            switch (type)
            {
                case VariableType.Bool:
                // Relay shares the 0..1 uint range with Bool, and its value is converted as Bool.
                case VariableType.Relay:
                    value.MinValue = (uint)0;
                    value.MaxValue = (uint)1;
                    value.Value = VariableValueConverter.Instance.ConvertTo(value.Value, VariableType.Bool);
                    break;

                case VariableType.UInt:
                    value.MinValue = (uint)0;
                    // Example: with getMaximum returning (uint)100, a value that converts to 250u
                    // is stored as 100.
                    value.MaxValue = getMaximum?.Invoke(type) ?? uint.MaxValue;
                    value.Value = ConvertByVariableType(value.Value, value.MaxValue, type);
                    break;

                case VariableType.UShort:
                    value.MinValue = (ushort)0;
                    value.MaxValue = getMaximum?.Invoke(type) ?? ushort.MaxValue;
                    value.Value = ConvertByVariableType(value.Value, value.MaxValue, type);
                    break;

                case VariableType.Float:
                    value.MinValue = float.MinValue;
                    value.MaxValue = getMaximum?.Invoke(type) ?? float.MaxValue;
                    value.Value = ConvertByVariableType(value.Value, value.MaxValue, type);
                    break;

                case VariableType.String:
                    // Strings have no range, so both bounds are cleared.
                    value.MinValue = null;
                    value.MaxValue = null;
                    value.Value = value.Value.ToString();
                    break;
                case VariableType.Array:
                    // Array values are handled by the overload that also takes an element type.
                    throw new NotImplementedException();
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Requires type Array and a Value that holds an object[]. Each item is converted to
        /// elementType and clamped to the existing MaxValue. MinValue and MaxValue are not changed
        /// here.
        /// </summary>
        public static void ConvertToNewType(this IValueProperty value, VariableType type, VariableType elementType)
        {
            if (type != VariableType.Array)
            {
                throw new NotSupportedException();
            }

            if (value.Value is not object[] arrayItems)
            {
                throw new InvalidOperationException();
            }

            value.Value = arrayItems.Select(item => ConvertByVariableType(item, value.MaxValue, elementType)).ToArray();
        }

        /// <summary>
        /// Converts first, then clamps. A null maxValue means no clamp. A result that is not
        /// IComparable is kept as is, because the null-conditional comparison yields null and null
        /// &gt; 0 is false.
        /// </summary>
        private static object ConvertByVariableType(object value, object maxValue, VariableType variableType)
        {
           var result = VariableValueConverter.Instance.ConvertTo(value, variableType);
           if (maxValue != null)
           {
                if((result as IComparable)?.CompareTo(maxValue) > 0)
                {
                    result = maxValue;
                }
           }

           return result; 
        }

        /// <summary>
        /// Выборка всех элементов
        /// </summary>
        /// <param name="controls">Коллекция элементов</param>
        /// <returns>Найденные элементы</returns>
        public static IEnumerable<System.Windows.Forms.Control> GetAllChildren(this System.Windows.Forms.Control.ControlCollection controls)
        {
            // Depth-first and lazy: each control is yielded before all of its descendants, and
            // nested controls are reached through recursive iterators.
            foreach (System.Windows.Forms.Control control in controls)
            {
                yield return control;

                foreach (var child in GetAllChildren(control.Controls))
                {
                    yield return child;
                }
            }
        }

        /// <summary>
        /// Проверка задачи на наличие проблем выполнения
        /// </summary>
        /// <param name="task">Задача</param>
        public static void ThrowIfHasException(this Task task)
        {
            // Only a faulted task has a non-null Exception. A task that is still running, has
            // completed or was cancelled passes without throwing, and the thrown object is the
            // task's AggregateException.
            if (task.Exception != null)
            {
                throw task.Exception;
            }
        }

        /// <summary>
        /// Fills in a missing item name with its dictionary key. The items are changed in place,
        /// and the same dictionary is returned so calls can be chained. Names that are empty rather
        /// than null are kept.
        /// </summary>
        public static Dictionary<string, ArrayProperty.PropertyItem> InitializeNullNames(this Dictionary<string, ArrayProperty.PropertyItem> items)
        {
            foreach (var item in items.Where(item => item.Value.Name == null))
            {
                item.Value.Name = item.Key;
            }

            return items;
        }

        internal static float GetCommonFontSize(this IEnumerable<Element> elements)
        {
            // Gathers the text of every text primitive in all the elements and sizes them
            // together, using the block font and a 10x10 size.
            return elements.SelectMany(item => item.Primitives.Nodes).OfType<NTextPrimitive>().Select(item => item.Text).CalculateCommonFontSize(ElementBlock.FontName, new SizeF(10, 10));
        }

        /// <summary>
        /// Даёт надписям один размер шрифта; остальное оформление надписи сохраняется.
        /// </summary>
        internal static void ChangeFontSize(this IEnumerable<NTextPrimitive> primitives, float fontSize)
        {
            foreach (var primitive in primitives)
            {
                // Missing style objects are created here, so every primitive ends up with a text
                // style to hold the new size.
                var style = primitive.Style ??= new NStyle();
                var textStyle = style.TextStyle ??= new NTextStyle(ElementBlock.FontValue);
                // The font style is cloned before EmSize is set, so the original font style object
                // keeps its size; the other font settings come along with the clone.
                var fontStyle = (NFontStyle)textStyle.FontStyle.Clone();
                fontStyle.EmSize = new NLength(fontSize);
                textStyle.FontStyle = fontStyle;
            }
        }

        public static void ConnectTo(this NRoutableConnector connector, PortConnection fromPort, PortConnection toPort)
        {
            // Linking two ports that are already connected is refused with
            // InvalidOperationException.
            if (fromPort != null && toPort != null)
            {
                if (PortConnection.HasConnection(fromPort, toPort))
                {
                    throw new InvalidOperationException();
                }
            }

            // Makes the plugs follow the geometry. If the connector's first point lies on
            // fromPort, or fromPort is null, the start plug takes fromPort; otherwise the ports
            // are swapped. A null port leaves its plug unconnected.
            var firstEqual = fromPort == null || connector.Points.First().Equals(fromPort.Location);
            var reversedStart = firstEqual ? fromPort : toPort;
            var reversedEnd = firstEqual ? toPort : fromPort;

            if (reversedStart != null)
            {
                connector.StartPlug.Connect(reversedStart);
            }

            if (reversedEnd != null)
            {
                connector.EndPlug.Connect(reversedEnd);
            }
        }

        /// <summary>
        /// Creates a connector of the same kind between the two ports. If neither port lies on the
        /// old points, a fresh path is built: start, an elbow at (start.X, end.Y) given twice, then
        /// end. For example, (0,0) to (50,20) gives (0,0),(0,20),(0,20),(50,20). Otherwise the old
        /// path is extended toward the port it does not touch.
        /// </summary>
        public static NRoutableConnector RecreateConnection(this NRoutableConnector oldConnector, PortConnection startPort, PortConnection endPort)
        {
            var factory = GetConnectorFactory(oldConnector);
            IList<NPointF> points = oldConnector.Points.ToList();

            if (!points.Contains(startPort.Location) && !points.Contains(endPort.Location))
            {
                points = new List<NPointF>
                {
                    startPort.Location,
                    new NPointF(startPort.Location.X, endPort.Location.Y),
                    new NPointF(startPort.Location.X, endPort.Location.Y),
                    endPort.Location
                };
            }
            else
            {
                // The port that already sits at an end of the path is passed first, and the other
                // port becomes the one to reach.
                points = points.First().Equals(startPort.Location) || points.Last().Equals(startPort.Location)
                              ? oldConnector.ProlongConnectorToPorts(startPort, endPort)
                              : oldConnector.ProlongConnectorToPorts(endPort, startPort);
            }

            return factory.Create(points, startPort, endPort, false);
        }

        /// <summary>
        /// True when no line is connected to any of the ports.
        /// </summary>
        internal static bool IsAvailable(this IEnumerable<PortConnection> ports) => ports.All(port => port.IsAvailable());

        /// <summary>
        /// Has the same meaning as IsAvailable.
        /// </summary>
        internal static bool IsNotConnected(this IEnumerable<PortConnection> ports) => ports.IsAvailable();

        public static IConnectorFactory GetConnectorFactory(this NRoutableConnector connector)
        {
            // Choosing the factory by runtime type keeps a feedback connector a feedback connector
            // when it is recreated.
            return connector is FeedBackConnector ? FeedBackConnector.Factory : Connector.Factory;
        }

        /// <summary>
        /// port is the end the path already touches, and checkPort is the end it must reach. The
        /// points come back unchanged if checkPort is already at either end. An elbow plus
        /// checkPort is added at the far end of the path. Example: (0,0),(10,0) with port (0,0) and
        /// checkPort (30,5) gains (10,5),(30,5).
        /// </summary>
        private static IList<NPointF> ProlongConnectorToPorts(this NRoutableConnector connector, NShapePoint port, NShapePoint checkPort)
        {
            var points = connector.Points.ToList();
            var firstPoint = points.First();
            var lastPoint = points.Last();

            if (firstPoint.Equals(checkPort.Location) || lastPoint.Equals(checkPort.Location))
            {
                return points;
            }

            if (firstPoint.Equals(port.Location))
            {
                points.Add(new NPointF(lastPoint.X, checkPort.Location.Y));
                points.Add(checkPort.Location);

                return points;
            }

            if (lastPoint.Equals(port.Location))
            {
                // When the path ends at port, checkPort and an elbow at (first.X, checkPort.Y) are
                // placed in front of the existing points.
                return (new[] { checkPort.Location, new NPointF(firstPoint.X, checkPort.Location.Y) }).Concat(points).ToList();
            }

            // Thrown when the path touches neither port at either of its ends.
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Возвращает габариты указанных элементов
        /// </summary>
        /// <param name="nodes">Набор элементов</param>
        /// <returns>Габариты набора элементов</returns>
        public static NRectangleF GetBounds(this NNodeList nodes)
        {
            // Only NModel nodes count, and an empty result gives a zero rectangle at the origin.
            // Example: models at (10,20) sized 5x5 and at (0,30) sized 10x10 give left 0, top 20,
            // right 15, bottom 40, which is the rectangle (0,20,15,20).
            var models = nodes.OfType<NModel>().ToList();

            if (models.Count == 0)
            {
                return new NRectangleF(0, 0, 0, 0);
            }

            var topLeftPoint = new NPointF(models.Min(el => el.Location.X), models.Min(el => el.Location.Y));

            var bottomRightPoint = new NPointF(models.Max(el => el.Bounds.Right), models.Max(el => el.Bounds.Bottom));

            return new NRectangleF(topLeftPoint.X, topLeftPoint.Y, bottomRightPoint.X - topLeftPoint.X, bottomRightPoint.Y - topLeftPoint.Y);
        }

        internal static NNodeList GetInternalConnectors(this NNodeList nodes)
        {
            // Counts how many times each connector is reported across the elements in the list.
            // Only connectors counted more than once are returned, and a connector seen only once
            // is left out.
            var conectors = new Dictionary<NRoutableConnector, int>();

            foreach (var element in nodes.OfType<Element>())
            {
                foreach (var connector in element.GetConnectors(false))
                {
                    if (!conectors.TryGetValue(connector, out var count))
                    {
                        count = 0;
                    }

                    conectors[connector] = ++count;
                }
            }

            return conectors.Where(item => item.Value > 1).Select(item => item.Key).ToNNodeList();
        }
        public static ValidationResult Or(this ValidationResult result, ValidationResult other)
        {
            // ValidationResult.Success is null, so this returns the first failure in a chain. For
            // example, Success.Or(x) gives x, while failure.Or(x) keeps the failure.
            return result == ValidationResult.Success ? other : result;
        }
        public static VersionSchema GetVersionScheme(this IEnumerable<VersionSchema> versions, ushort loaderDeviceVersion)
        {
            // Ids are parsed as hexadecimal, so an Id of "1A" matches device version 26. Returns
            // null when nothing matches, and ushort.Parse throws on an Id that is not valid hex or
            // is out of range.
            return versions.FirstOrDefault(item => ushort.Parse(item.Id, System.Globalization.NumberStyles.HexNumber) == loaderDeviceVersion);
        }

        public static RuntimeFieldHandle GetFieldHandle(this Type type, string fieldName)
        {
            // Only non-public instance fields are searched; a missing field raises
            // InvalidOperationException.
            return (type.GetField(fieldName, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance) ?? throw new InvalidOperationException()).FieldHandle;
        }

        public static (ContainersVer2System devicesFamily, ContainerDescription containerDescription) FindContainerDescriptionByName(this IEnumerable<ContainersVer2System> devicesFamilies, string containerName)
        {
            // Takes the first family whose lookup returns a description. When none does,
            // FirstOrDefault gives a tuple of two nulls, and the exception below is raised.
            var (family, description) = devicesFamilies.Select(item => (item, item.GetContainerDescriptionByName(containerName))).FirstOrDefault(item => item.Item2 != null);

            if (family is null && description is null)
            {
                throw new ContainerDescriptionNotFoundException(containerName);
            }

            return (family, description);
        }

        /// <summary>
        /// Преобразует коллекцию в <see cref="List{T}" />
        /// </summary>
        public async static Task<List<T>> ToListAsync<T>(this IAsyncEnumerable<T> enumerable)
        {
            var list = new List<T>();

            // Reads the whole sequence in order before returning.
            await foreach (var element in enumerable)
            {
                list.Add(element);
            }

            return list;
        }

        public static bool IsEqual(this Image image1, Image image2)
        {
            // A null second image or a size mismatch gives false at once, without encoding either
            // image.
            if (image2 == null)
            {
                return false;
            }

            if (image1.Size != image2.Size)
            {
                return false;
            }

            var converter = new ImageConverter();

            try
            {
                // Each image is encoded to bytes by ImageConverter, so the encoded bytes are
                // compared, not just the pixels.
                var image1Bytes = (byte[])(converter.ConvertTo(image1, typeof(byte[])) ?? throw new InvalidOperationException());
                var image2Bytes = (byte[])(converter.ConvertTo(image2, typeof(byte[])) ?? throw new InvalidOperationException());

                var hashObj = SHA256.Create();
                var hash1 = hashObj.ComputeHash(image1Bytes);
                var hash2 = hashObj.ComputeHash(image2Bytes);

                // Both hashes are 32-byte SHA-256 digests, so the loop checks every byte, and
                // equal digests give true.
                for (var i = 0; i < hash1.Length && i < hash2.Length; i++)
                {
                    if (hash1[i] != hash2[i])
                    {
                        return false;
                    }
                }

            }
            catch (Exception ex)
            {
                // Errors are written to the console and then rethrown unchanged.
                Console.WriteLine(ex);
                throw;
            }

            return true;
        }

        /// <summary>
        /// Сдвигает элемент коллекции в позицию после заданного элемента коллекции
        /// </summary>
        /// <param name="dict">Коллекция</param>
        /// <param name="sourceItemKey">Сдвигаемый элемент</param>
        /// <param name="insertAfterItemKey">Элемент, после которого перемещается элемент</param>
        public static void ChangeItemPosition(this System.Collections.IDictionary dict, object sourceItemKey, object insertAfterItemKey)
        {
            // Does nothing when either key is missing or the two keys share a hash code. Keys are
            // matched by GetHashCode throughout.
            if (!dict.Contains(sourceItemKey) || !dict.Contains(insertAfterItemKey) || sourceItemKey.GetHashCode() == insertAfterItemKey.GetHashCode())
            {
                return;
            }

            //получение индексов
            var sourceItemIndex = -1;
            var insertAfterItemIndex = -1;

            //получение пар ключ-значение
            var values = new List<KeyValuePair<object, object>>();
            foreach (var key in dict.Keys)
            {
                // The entries are captured in the dictionary's enumeration order, and that order
                // is what the rebuild keeps. Example: moving A after C in A,B,C,D removes A to
                // give B,C,D; C is at 1, so A is inserted at 2, giving B,C,A,D.
                values.Add(new KeyValuePair<object, object>(key, dict[key]));
            }

            //получение пар ключ-значение вставляемого элемента
            var sourceKeyValuePair = values.Single(kvp => kvp.Key.GetHashCode() == sourceItemKey.GetHashCode());

            //получение индекса вставляемого элемента
            sourceItemIndex = values.IndexOf(sourceKeyValuePair);

            //удаление вставляемого элемента из коллекции
            values.RemoveAt(sourceItemIndex);

            //получение индекса элемента, после которого вставляются элементы

            insertAfterItemIndex = values.IndexOf(values.Single(kvp => kvp.Key.GetHashCode() == insertAfterItemKey.GetHashCode()));
            //вставка элемента после искомого
            insertAfterItemIndex++;
            // When the target is the last entry, the insert index equals Count, so the item is
            // appended instead.
            if (values.Count > insertAfterItemIndex)
            {
                values.Insert(insertAfterItemIndex, sourceKeyValuePair);
            }
            else
            {
                values.Add(sourceKeyValuePair);
            }

            // The dictionary is cleared and refilled in the new order; the new order only shows if
            // the dictionary keeps insertion order.
            dict.Clear();
            //изменение списка
            foreach (var kvp in values)
            {
                dict.Add(kvp.Key, kvp.Value);
            }
        }
    }
}
