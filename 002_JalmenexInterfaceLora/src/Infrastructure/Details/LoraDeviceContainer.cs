/*
 * Builds the node container through which the host edits a LoRa device. The factory checks the
 * model and host types and passes them, with one shared title-bar factory, to a new container. The
 * container owns a tree node, a title bar and a main WinForms host that later receives a WPF view
 * bound to a presenter. Parameter updates go model first, then presenter; disposal tears
 * everything down once.
 */
using System;
using System.Windows.Forms.Integration;
using System.Windows.Threading;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.InterfaceLora.Domain;
using Jalmenex.InterfaceLora.Infrastructure.Adapters;
using Jalmenex.InterfaceLora.Infrastructure.Adapters.Presenters;
using Jalmenex.InterfaceLora.Infrastructure.Details.Views;
using Jalmenex.InterfaceLora.Properties;

namespace Jalmenex.InterfaceLora.Infrastructure.Details
{
    public sealed class LoraDeviceContainerFactory : INodeContainerFactory
    {
        public LoraDeviceContainerFactory()
        {
            // One title-bar factory serves every container this factory creates.
            _headerFactory = new ParametersDescriptionViewFactory();
        }

        public INodeContainer CreateNodeContainer(IModelInfo model, IModuleHost host)
        {
            // The device is edited through the interface host, which selects variables and keeps
            // them in the project.
            var deviceModel = model as LoraDeviceModel ?? throw new ArgumentNullException(nameof(model));
            // A null host, or one that is not an interface host, throws ArgumentNullException, as
            // the model check does for anything that is not a LoraDeviceModel.
            var interfaceHost = host as IModuleInterfaceHost ?? throw new ArgumentNullException(nameof(host));

            return new LoraDeviceContainer(interfaceHost, deviceModel, _headerFactory);
        }

        private readonly ParametersDescriptionViewFactory _headerFactory;
    }

    internal sealed class LoraDeviceContainer : INodeContainer
    {
        public LoraDeviceContainer(IModuleInterfaceHost host, LoraDeviceModel deviceModel,
            ParametersDescriptionViewFactory headerFactory)
        {
            _root = new TreeNodeEx(this, new NCommand[0]);
            _deviceModel = deviceModel;

            // Only the node text is set here, so this can run before the views exist.
            UpdateTreeNodeText();

            _topView = headerFactory.CreateView(Resources.UserParameters);
            // The presenter gets a service that opens the replication window as a dialog.
            _presenter = new LoraDevicePresenter(deviceModel, host, new ShowReplicateFormService());

            var deviceView = new LoraDeviceView
            {
                DataContext = _presenter
            };

            // Created empty, so Content returns a live control at once, even before the view is
            // added.
            _mainView = new ElementHost
            {
                Dock = System.Windows.Forms.DockStyle.Fill
            };

            // As for the interface, the view joins the host once the dispatcher is idle.
            deviceView.Dispatcher.BeginInvoke(DispatcherPriority.Background,
                new Func<int>(() => _mainView.HostContainer.Children.Add(deviceView)));
        }

        public System.Windows.Forms.Control TopControl => _topView;

        public System.Windows.Forms.Control Content => _mainView;

        public void UpdateTreeNodeText()
        {
            _root.Text = Resources.UserSettingsNodeText;
        }

        public void UpdateModelFromParameters(out string error)
        {
            // The model reads the parameters first, so the presenter refreshes from the updated
            // model; the error text comes from the model alone.
            _deviceModel.UpdateByParameters(out error);
            _presenter.UpdateByModel();
        }

        public NTreeNode GetTreeNode() => _root;

        public IModelInfo GetModelInfo() => _deviceModel;

        public ValidationResult ValidateData()
        {
            // Any presenter error gives a failed result with a fixed resource message.
            return _presenter.HasError
                ? new ValidationResult(Resources.ShouldFixParameterValues)
                : ValidationResult.Success;
        }

        public void Dispose()
        {
            // Repeat calls return here, so each part is torn down only once.
            if (_disposed)
            {
                return;
            }

            if (!_topView.IsDisposed)
            {
                // The WPF content is detached from each host before that host is disposed.
                _topView.HostContainer.Children.Clear();
                _topView.Dispose();
            }

            if (!_mainView.IsDisposed)
            {
                _mainView.HostContainer.Children.Clear();
                _mainView.Dispose();
            }

            _root.Dispose();

            _disposed = true;
        }

        private readonly TreeNodeEx _root;
        private readonly ElementHost _topView;
        private readonly ElementHost _mainView;
        private readonly LoraDevicePresenter _presenter;
        private readonly LoraDeviceModel _deviceModel;
        private bool _disposed;
    }
}
