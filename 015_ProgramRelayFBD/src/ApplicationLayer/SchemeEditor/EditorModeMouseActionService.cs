/*
 * Gives scheme elements their edit-mode mouse behaviour through a table that maps element types to
 * double-click editors. InitializeElement gives those types the hand cursor and attaches this
 * service to the element. HandleDoubleClick looks up the element's exact runtime type in the same
 * table, so a subclass of a listed type gets neither the hand cursor nor an editor. Constants are
 * edited in place in a text box placed over the diagram, and variables open dialog editors. Macros
 * and structured-text functions open their own documents through a presenter kept in a static
 * field, which each new instance overwrites.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.GraphicsCore;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.History;
using Jalmenex.MessageBox;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;
using ProgramRelayFBD.Macroes;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor
{
    public sealed class EditorModeMouseActionService : BaseMouseActionService, IElementMouseActionService
    {
        #region Fields

        private readonly Dictionary<Type, Action<Element, NDrawingView>> _handlers;
        /// <summary>
        /// Static so the static handlers can reach it, which means every handler uses the presenter
        /// given to the most recently built service.
        /// </summary>
        private static IElementEditorPresenter? _elementEditorPresenter;
        private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;

        #endregion Fields

        #region Constructors

        internal EditorModeMouseActionService(IElementEditorPresenter elementEditorPresenter,
            IProjectSettingsModelRepository projectSettingsModelRepo)
        {
            _elementEditorPresenter = elementEditorPresenter;
            _projectSettingsModelRepo = projectSettingsModelRepo;
            _handlers = new Dictionary<Type, Action<Element, NDrawingView>>
            {
                { typeof(ElementConstant), OnElementConstantDoubleClick },
                { typeof(ElementVariable), OnElementLoadVariableDoubleClick },
                { typeof(ElementVarSTORE), OnElementStoreVariableDoubleClick },
                { typeof(ElementNetReading), OnElementNetworkVariableDoubleClick },
                { typeof(ElementNetWriting), OnElementNetworkVariableDoubleClick },
                { typeof(ElementMacro), OnElementMacroDoubleClick },
                { typeof(StFunctionElement), OnStFunctionElementDoubleClick },
                { typeof(StFunctionBlockElement), OnStFunctionBlockElementDoubleClick },
            };
        }

        #endregion Constructors

        #region Methods

        public void InitializeElement(Element element)
        {
            var fakeStyle = CloneElementStyle(element.Style);

            // The hand cursor goes only to types that have a double-click handler, matching what
            // HandleDoubleClick will act on.
            fakeStyle.InteractivityStyle.Cursor.Type = _handlers.ContainsKey(element.GetType())
                ? CursorType.Hand
                : CursorType.Default;
            element.Style = fakeStyle;
            element.MouseActionService = this;
        }

        public void HandleDoubleClick(Element element, INView view)
        {
            if (!_handlers.TryGetValue(element.GetType(), out var action)) return;
            // Throws only when a handled element is double-clicked in a view that is not an
            // NDrawingView; unhandled types return earlier without this check.
            var drawingView = view as NDrawingView ?? throw new InvalidOperationException();
            action(element, drawingView);
        }

        public void HandleMouseDown(NMouseEventArgs args)
        {
        }

        /// <summary>
        /// Gets a text box from the element's title primitive, places it over the element in device
        /// coordinates, fills it with the current value and focuses it. Enter moves focus away, and
        /// losing focus parses and stores the text.
        /// </summary>
        private static void OnElementConstantDoubleClick(Element element, NDrawingView drawingView)
        {
            NTextPrimitive? textPrimitive = (NTextPrimitive?)element.Primitives.GetChildByName("textTitle");
            Control? control = textPrimitive?.CreateInplaceEditControl(NPointF.Empty);
            // Stops silently if the title primitive is missing or does not yield a text box.
            if (control is not NInplaceEditTextBox editor) return;

            var propertyElement = (ElementConstant.PropertyElementConstant)element.Property;
            Action? focusParentAction = null;
            // The editor stays hidden until it has been added, transformed and filled, and is
            // shown only after that.
            editor.Hide();
            drawingView.Controls.Add(editor);
            editor.Transform(drawingView.DocumentWorldToDevice);
            textPrimitive!.OnStartInplaceEdit();

            editor.Multiline = false;
            editor.LostFocus += OnEditorLostFocus;
            editor.KeyDown += OnEditorKeyDown;

            editor.Text = ((ElementConstant.PropertyElementConstant)element.Property).Value.ToString();
            editor.Show();
            editor.Focus();

            void OnEditorKeyDown(object? s, KeyEventArgs e)
            {
                if (e.KeyData != Keys.Enter) return;
                e.Handled = true;
                // Focus moves to the parent after the key event finishes, which raises LostFocus
                // and so commits the value. The delegate is created on the first Enter and reused
                // after that.
                drawingView.BeginInvoke(focusParentAction ??= () => editor.Parent.Focus());
            }

            void OnEditorLostFocus(object? sender, EventArgs e)
            {
                var textBox = (NInplaceEditTextBox)sender!;
                // The value and the text that shows it on the block are one step of the history.
                var history = drawingView.Document.GetServiceOfType(typeof(HistoryManager)) as HistoryManager;
                history?.StartTransaction(new GroupAction(nameof(ElementConstant), drawingView.Document));
                // The old value is read before parsing, so the history entry can restore it and
                // retyping the same value records nothing.
                var oldValue = propertyElement.Value.Value;
                try
                {
                    // Unsubscribed before anything else, so the commit runs at most once per edit,
                    // even if a message box below takes focus.
                    textBox.LostFocus -= OnEditorLostFocus;
                    // A rejected parse becomes OverflowException so it follows the same path as an
                    // out-of-range value.
                    if (!propertyElement.Value.TrySetValue(textBox.Text)) throw new OverflowException();
                    if (!Equals(oldValue, propertyElement.Value.Value))
                        history?.Record(new PropertyChangedAction(propertyElement.Value, new StateProperty(nameof(ValueProperty.Value), oldValue)));
                }
                catch (Exception ex) when (ex is OverflowException || ex is FormatException)
                {
                    // Shows the allowed minimum and maximum, then rewrites the element's text from
                    // the value that was kept.
                    MessageBoxEx.Show(string.Format(Properties.Resources.FieldValueRangeBold,
                            propertyElement.Value.MinValue, propertyElement.Value.MaxValue),
                        Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation, drawingView);
                    ((ElementConstant)element).UpdateTextValue();
                }
                catch (Exception ex)
                {
                    // Any other failure shows the full exception text and also restores the
                    // displayed value.
                    MessageBoxEx.Show(ex.ToString(),
                        Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation);
                    ((ElementConstant)element).UpdateTextValue();
                }
                finally
                {
                    // Runs on success and failure alike: the edit ends, the history group commits,
                    // and the editor is detached and disposed later.
                    textPrimitive.OnEndInplaceEdit();
                    history?.Commit();
                    textBox.Text = textPrimitive.Text;
                    drawingView.Controls.Remove(editor);
                    editor.KeyDown -= OnEditorKeyDown;
                    // Disposal is deferred until the focus message that raised this handler has finished.
                    drawingView.BeginInvoke(new Action(editor.Dispose));
                    Program.MainForm?.RefreshPropertiesPanel();

                    // Refreshes only the other views of the same document and leaves out the view
                    // that held the editor.
                    foreach (INView view in drawingView.Document.Views.Except(new[] { drawingView }))
                        view.SmartRefresh();
                }
            }
        }

        private static void OnElementLoadVariableDoubleClick(Element element, NDrawingView drawingView)
        {
            var propertyElementVar = (ElementVariable.PropertyElementVar)element.Property;
            BaseVariableInfo initialValue = propertyElementVar.VariableDescriptor;
            // The descriptor is replaced only when the editor returns a different object; getting
            // back the same instance counts as no change.
            BaseVariableInfo newValue = VariableEditor.EditVariableProperty(initialValue, propertyElementVar);
            if (!ReferenceEquals(initialValue, newValue))
                propertyElementVar.VariableDescriptor = newValue;
        }

        private static void OnElementStoreVariableDoubleClick(Element element, NDrawingView drawingView)
        {
            var propertyElementStore = (ElementVarSTORE.PropertyElementSTORE)element.Property;
            BaseVariableInfo initialValue = propertyElementStore.VariableDescriptor;
            // Same rule as for the load variable: the store element's descriptor is set only if
            // the editor returns another instance.
            BaseVariableInfo newValue = VariableEditor.EditVariableProperty(initialValue, propertyElementStore);
            if (!ReferenceEquals(initialValue, newValue))
                propertyElementStore.VariableDescriptor = newValue;
        }

        private static async void OnElementMacroDoubleClick(Element element, NDrawingView drawingView)
        {
            ElementMacro? elementMacro = element as ElementMacro;
            if (elementMacro == null) throw new ArgumentException($"{nameof(element)}");

            // Errors are reported through the callback, which shows the message over this view.
            // Because the method is async void, HandleDoubleClick returns once the first await
            // yields.
            await _elementEditorPresenter!.ShowDocumentEditor(elementMacro.UniqueIdMacro,
                message => MessageBoxEx.Show(message, Brand.Current.AppTitle,
                    MessageBoxButtons.OK, JalmenexSystemImages.Exclamation, drawingView));
        }

        private static void OnStFunctionElementDoubleClick(Element element, NDrawingView drawingView)
        {
            StFunctionElement? stFunctionElement = element as StFunctionElement;
            if (stFunctionElement == null) throw new ArgumentNullException(nameof(stFunctionElement));
            _elementEditorPresenter!.ShowDocumentByFunctionId(
                stFunctionElement.FunctionUId, 0, 0, 0, 0);
        }

        private static void OnStFunctionBlockElementDoubleClick(Element element, NDrawingView drawingView)
        {
            StFunctionBlockElement? functionBlockElement = element as StFunctionBlockElement;
            if (functionBlockElement == null) throw new ArgumentNullException(nameof(functionBlockElement));
            _elementEditorPresenter!.ShowDocumentByFunctionBlockId(
                functionBlockElement.FunctionBlockUId, 0, 0, 0, 0);
        }

        /// <summary>
        /// Before editing, checks compatibility with the document's device and throws with the
        /// check's message if that fails. The program is marked for update when the descriptor
        /// changed by Equals or its value pointer differs. So an editor that changes only the
        /// pointer of the same descriptor object still triggers an update.
        /// </summary>
        private void OnElementNetworkVariableDoubleClick(Element element, NDrawingView drawingView)
        {
            if (drawingView.Document is not DrawingDocument drawingDocument)
                throw new InvalidOperationException();

            if (!((ElementNetReading)element).CheckCompatibility(drawingDocument.DeviceDescription, out string message))
                throw new InvalidOperationException(message);

            var propertyElementNet = (ElementNetReading.PropertyElementNet)element.Property;
            var initialValue = propertyElementNet.VariableDescriptor;

            // Read before the editor runs, because the editor may change the same descriptor
            // object; a descriptor that is not a network variable gives the default value.
            var old = (initialValue as Jalmenex.ExternalInterfaces.Interfaces.INetworkVariableInfo)
                ?.GetValuePointer() ?? default;

            BaseVariableInfo newValue = NetworkVariableEditor.EditVariableProperty(initialValue,
                propertyElementNet, _projectSettingsModelRepo);

            var wasChanged = !Equals(initialValue, newValue);
            if (wasChanged)
                propertyElementNet.VariableDescriptor = newValue;

            var @new = (newValue as Jalmenex.ExternalInterfaces.Interfaces.INetworkVariableInfo)
                ?.GetValuePointer() ?? default;

            if (wasChanged || !Equals(old, @new))
                drawingDocument.SetNeedUpdateProgram();
        }
        #endregion Methods
    }
}
