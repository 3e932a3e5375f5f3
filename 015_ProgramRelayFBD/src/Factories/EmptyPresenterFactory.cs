/*
 * Provides one shared INodeContainerFactory whose CreateNodeContainer returns null for any model
 * and host, so callers get no node container from it.
 */
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD.Factories
{
    sealed class EmptyPresenterFactory : INodeContainerFactory
    {
        /// <summary>
        /// Built once when the class is first used; the private constructor keeps this the only
        /// instance.
        /// </summary>
        static readonly EmptyPresenterFactory _instance = new EmptyPresenterFactory();
        internal static EmptyPresenterFactory Instance
        {
            get { return _instance; }
        }

        private EmptyPresenterFactory() { }

        #region INodeContainerFactory Members

        public INodeContainer CreateNodeContainer(IModelInfo model, IModuleHost host)
        {
            return null;
        }
        #endregion
    }
}
