/*
 * Wraps the type-description provider that is current for a given type, so every descriptor it
 * hands out is a ListStringTypeDescription. That descriptor keeps the wrapped descriptor's members
 * and reaches the extension-panel presenter through this provider when it creates its editor.
 */
using System;
using System.ComponentModel;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable
{
    public sealed class ListStringDescriptionProvider : TypeDescriptionProvider
    {
        readonly TypeDescriptionProvider _baseProvider;

        public ListStringDescriptionProvider(
            Type type
            , NetworkVariableExtensionPanelPresenter presenter)
        {
            // Captured once at construction and used for every later request.
            _baseProvider = TypeDescriptor.GetProvider(type);
            ExtensionPanelPresenter = presenter;
        }

        public NetworkVariableExtensionPanelPresenter ExtensionPanelPresenter { get; }

        public override ICustomTypeDescriptor GetTypeDescriptor(Type objectType, object instance)
        {
            return new ListStringTypeDescription(
                this,
                _baseProvider.GetTypeDescriptor(objectType, instance),
                objectType);
        }
    }
}
