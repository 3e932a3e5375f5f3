using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace ProgramRelayFBD.PresentationLayer
{
    /// <summary>
    /// Site of a component that only hands out the services added to it.
    /// </summary>
    internal sealed class SimpleSite : ISite
    {
        private readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();

        public IComponent Component { get; set; }

        public IContainer Container => null;

        public bool DesignMode => false;

        public string Name { get; set; }

        public void AddService<T>(T service) => _services[typeof(T)] = service;

        public object GetService(Type serviceType) => _services.TryGetValue(serviceType, out var service) ? service : null;
    }
}
