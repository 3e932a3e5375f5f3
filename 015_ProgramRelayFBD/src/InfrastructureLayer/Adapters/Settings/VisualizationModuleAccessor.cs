/*
 * Exposes the visualization module held by the serialization view's presenter, which may be null.
 * The value is read anew on each call and never cached.
 */
using Jalmenex.ExternalInterfaces;
using System;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Settings
{
    public sealed class VisualizationModuleAccessor : IVisualizationModuleAccessor
    {
        private readonly ISerializationView _serializationView;

        public VisualizationModuleAccessor(ISerializationView serializationView)
        {
            _serializationView = serializationView ??
                                 throw new ArgumentNullException(nameof(serializationView));
        }

        public IModuleVisualization? GetCurrentOrDefault()
        {
            return _serializationView.Presenter.VisualizationModule;
        }
    }
}
