namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// Type descriptor wrapping the base descriptor. Every editor request, whatever base type is
    /// asked for, gets a new drop-down list editor tied to the provider's extension-panel
    /// presenter.
    /// </summary>
    public sealed class ListStringTypeDescription : CustomTypeDescriptor
    {
        readonly ListStringDescriptionProvider _provider;
        readonly Type _objectType;

        public ListStringTypeDescription(ListStringDescriptionProvider provider, ICustomTypeDescriptor descriptor, Type objectType)
            : base(descriptor)
        {
            // Runs after the base constructor has already received the descriptor, but still
            // rejects null.
            if (descriptor == null)
            {
                throw new ArgumentNullException(nameof(descriptor));
            }

            _provider = provider ?? throw new ArgumentNullException(nameof(provider));
            _objectType = objectType ?? throw new ArgumentNullException(nameof(objectType));
        }

        public override object GetEditor(Type editorBaseType)
        {
            return new MappingParameterListStringEditor(_provider.ExtensionPanelPresenter);
        }
    }
}
