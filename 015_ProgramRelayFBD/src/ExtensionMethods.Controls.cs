using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Nevron.Dom;

namespace ProgramRelayFBD
{
    internal static partial class ExtensionMethods
    {
        /// <summary>
        /// The controls that hold the control, the nearest first.
        /// </summary>
        public static IEnumerable<Control> GetParents(this Control control)
        {
            for (var parent = control.Parent; parent != null; parent = parent.Parent)
            {
                yield return parent;
            }
        }

        /// <summary>
        /// Reads the source again into each binding of the control and of the controls it holds
        /// that shows the source, straight or through a BindingSource, at each change of the
        /// source, until the control is disposed: Mono's bindings follow only the Changed event of
        /// a property, and a BindingSource hands an item's changes on only while it is edited.
        /// </summary>
        public static void ReadBindingsOnPropertyChanged(this Control control, INotifyPropertyChanged source)
        {
            PropertyChangedEventHandler read = (_, _) =>
            {
                foreach (var binding in control.Controls.GetAllChildren().Prepend(control).SelectMany(item => item.DataBindings.Cast<Binding>())
                             .Where(binding => binding.BindingManagerBase is { Count: > 0 } manager && manager.Current == source).ToList())
                {
                    binding.ReadValue();
                }
            };
            source.PropertyChanged += read;
            control.Disposed += (_, _) => source.PropertyChanged -= read;
        }

        /// <summary>
        /// The node and the nodes that hold it, the nearest first.
        /// </summary>
        public static IEnumerable<INNode> GetSelfAndParentNodes(this INNode node)
        {
            for (var current = node; current != null; current = current.ParentNode)
            {
                yield return current;
            }
        }
    }
}
