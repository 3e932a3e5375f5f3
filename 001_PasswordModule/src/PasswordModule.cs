/*
 * Exports the password view as a MEF module and also serves as its model factory. CreateModel
 * builds a settings model, and CreateNodeContainer builds a presenter that pairs the given model
 * with the imported container host and a new control factory. The host is supplied once by MEF
 * through the importing constructor, and every presenter this instance creates shares it.
 */
#region Using Directives

using System.ComponentModel.Composition;
using System.Drawing;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.BoundaryObjects;
using Jalmenex.ExternalInterfaces.Interfaces;
using PasswordModule.ApplicationLayer;
using PasswordModule.ApplicationLayer.Factories;
using PasswordModule.DomainLayer;
using PasswordModule.DomainLayer.Entities;
using PasswordModule.Properties;

#endregion

// ReSharper disable CheckNamespace

namespace PasswordModule
{
    [Export(typeof(IModule))]
    [ExportMetadata("ModuleName", "PasswordView")]
    [ExportMetadata("Company", "Jalmenex-Moscow")]
    public class PasswordModule : IModule, IModelFactory
    {
        private readonly IPasswordConteinerHost _host;

        [ImportingConstructor]
        public PasswordModule([Import(typeof(IPasswordConteinerHost))] IPasswordConteinerHost host)
        {
            _host = host;
        }

        /// <summary>
        /// Nothing is taken from the module host here; the container host that presenters need
        /// comes in through the constructor instead.
        /// </summary>
        public void Initialize(IModuleHost host)
        {
            // do nothing
        }

        public string GetTypeName()
        {
            return Resources.Password;
        }

        /// <summary>
        /// The module has no icon of its own.
        /// </summary>
        public Image GetIcon()
        {
            return null;
        }

        #region Implementation of IModelFactory

        public INodeContainer CreateNodeContainer(IModelInfo model)
        {
            return new PasswordPresenter(_host, model, new PasswordControlFactory());
        }

        public IModelInfo CreateModel(DeviceInfo deviceUniqueId)
        {
            // The device argument is not read, so every device gets the same kind of model.
            return new PasswordSettingsModel(new PasswordNodeContainerFactory());
        }

        #endregion
    }
}
