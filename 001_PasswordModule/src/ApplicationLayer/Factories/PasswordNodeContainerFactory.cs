/*
 * Builds the password node container for a settings model. It rejects a null model or a host that
 * is not an IPasswordConteinerHost, then wires a PasswordPresenter to that host, the model and a
 * new PasswordControlFactory.
 */
using System;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using PasswordModule.DomainLayer;

namespace PasswordModule.ApplicationLayer.Factories
{
    internal class PasswordNodeContainerFactory : INodeContainerFactory
    {
        public INodeContainer CreateNodeContainer(IModelInfo model, IModuleHost host)
        {
            if (model == null)
            {
                throw new InvalidOperationException(nameof(model));
            }

            if (host is not IPasswordConteinerHost passwordHost)
            {
                throw new InvalidOperationException(nameof(host));
            }

            return new PasswordPresenter(passwordHost, model, new PasswordControlFactory());
        }
    }
}
