/*
 * A borderless form shows a title and a PropertyGrid for the presenter's selected item, with
 * visibility, selection and title bound one way from the presenter. The grid gets a site that
 * supplies an IPropertyValueUIService, whose handler adds an exclamation glyph carrying the error
 * text beside each property that its IDataErrorInfo reports as wrong. A suggest component is
 * attached to the "Path" row. Disposing the form marks the presenter's panel as not visible and
 * hides any open hints.
 */
using Nevron.UI.WinForm.Controls;

using ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable;
using ProgramRelayFBD.InfrastructureLayer.Details.VariableTable;
using ProgramRelayFBD.Properties;

using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;

namespace ProgramRelayFBD.PresentationLayer
{
    public partial class ExtensionPanelView : NForm
    {
        /// <summary>
        /// Count passed to PropertyGridSuggestComponent.
        /// </summary>
        private const int SuggestCount = 5;
        private readonly PropertyGridSuggestComponent _suggestComponent;

        public object SelectedVariableProperty
        {
            get => propertyGrid1.SelectedObject;
            set
            {
                // Reassigning the same object is skipped, so a binding reread does not reload the
                // grid.
                if (propertyGrid1.SelectedObject == value)
                    return;

                propertyGrid1.SelectedObject = value;
            }
        }

        public string PanelTitle
        {
            get => label1.Text;
            set => label1.Text = value;
        }

        public ExtensionPanelView(ExtensionPanelPresenter presenter)
        {
            InitializeComponent();

            // PropertyGrid asks its site for IPropertyValueUIService when it draws value glyphs,
            // so this site is what connects the GlyphService below to the grid.
            var gridSite = new SimpleSite()
            {
                Name = "GridSite",
                Component = propertyGrid1,
            };

            var service = new GlyphService();
            service.QueryPropertyUIValueItems += VerifyDataErrorInfo;
            gridSite.AddService<IPropertyValueUIService>(service);
            propertyGrid1.Site = gridSite;

            // The designer already creates components; this only covers the case where it is still
            // null.
            components ??= new System.ComponentModel.Container();
            var bindingSource = new BindingSource(components) { presenter };
            DataBindings.Add(nameof(Visible), bindingSource, nameof(presenter.IsPanelVisible), false, DataSourceUpdateMode.OnPropertyChanged);
            DataBindings.Add(nameof(SelectedVariableProperty), bindingSource, nameof(presenter.SelectedItem), false, DataSourceUpdateMode.OnPropertyChanged);
            DataBindings.Add(nameof(PanelTitle), bindingSource, nameof(presenter.Title), false, DataSourceUpdateMode.OnPropertyChanged);
            this.ReadBindingsOnPropertyChanged(presenter);

            Disposed += (_, _) => {

                // The presenter is told the panel is hidden, so bound state no longer reports a
                // visible panel after disposal.
                presenter.IsPanelVisible = false;

                _suggestComponent?.HideHints();
            };

            // Repaints every row after an edit, so error glyphs reflect the new value.
            propertyGrid1.PropertyValueChanged += (_, _) => propertyGrid1.Refresh();

            _suggestComponent = new PropertyGridSuggestComponent(SuggestCount, presenter);
            _suggestComponent.SubscribeToRowByMemberDescriptorName("Path", propertyGrid1);
        }

        /// <summary>
        /// A glyph is added only when the instance implements IDataErrorInfo, the property has a
        /// name, and the indexer returns a non-empty message. That message becomes the glyph's
        /// tooltip.
        /// </summary>
        private static void VerifyDataErrorInfo(ITypeDescriptorContext context, PropertyDescriptor propDesc, System.Collections.ArrayList valueUIItemList)
        {
            if (context?.Instance is not IDataErrorInfo error
                || String.IsNullOrEmpty(propDesc?.Name))
                return;

            var message = error[propDesc.Name];
            if (!String.IsNullOrEmpty(message))
            {
                valueUIItemList.Add(new PropertyValueUIItem(Resources.Exclamation_10, UIItemNullHandler, message));
            }
        }

        /// <summary>
        /// Clicking the glyph does nothing; one shared empty handler is passed to every
        /// PropertyValueUIItem.
        /// </summary>
        private static readonly PropertyValueUIItemInvokeHandler UIItemNullHandler = (a, b, c) => { };
    }
}
