/*
 * Builds the editor for one LoRa interface node: the factory accepts only an InterfaceLoraModel
 * and passes it, with a shared header-view factory and the slot-fixed flag, to a new container.
 * The container owns a tree node, a header view, and a WPF network-parameters view hosted in a
 * WinForms ElementHost and bound to a view model. Edits flow from the view model to the model
 * through UpdateModelFromParameters. ValidateData reports whether that view model holds errors.
 * Dispose detaches the hosted WPF content before disposing each host and the node.
 */
using System;
using System.Windows;
using System.Windows.Forms.Integration;
using System.Windows.Threading;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.BoundaryObjects;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.InterfaceLora.Domain;
using Jalmenex.InterfaceLora.Infrastructure.Adapters;
using Jalmenex.InterfaceLora.Infrastructure.Adapters.Validation;
using Jalmenex.InterfaceLora.Infrastructure.Adapters.ViewModels;
using Jalmenex.InterfaceLora.Infrastructure.Details.Views;
using Jalmenex.InterfaceLora.Properties;


namespace Jalmenex.InterfaceLora.Infrastructure.Details
{
    public sealed class InterfaceLoraContainerFactory : INodeContainerFactory
    {
        public InterfaceLoraContainerFactory(bool isInterfaceSlotFixed)
        {
            _headerFactory = new ParametersDescriptionViewFactory();
            _isInterfaceSlotFixed = isInterfaceSlotFixed;
        }

        public INodeContainer CreateNodeContainer(IModelInfo model, IModuleHost host)
        {
            var interfaceModel = model as InterfaceLoraModel;

            if (interfaceModel == null)
            {
                // Any model that is not an InterfaceLoraModel ends here, including a non-null
                // model of another type.
                throw new ArgumentNullException("model");
            }

            return new InterfaceLoraContainer(host, interfaceModel, _headerFactory, _isInterfaceSlotFixed);
        }

        private readonly bool _isInterfaceSlotFixed;
        private readonly ParametersDescriptionViewFactory _headerFactory;
    }

    internal sealed class InterfaceLoraContainer : INodeContainer, IDeviceInterfaceNodeContainer
    {
        public InterfaceLoraContainer(IModuleHost host, InterfaceLoraModel interfaceModel, ParametersDescriptionViewFactory headerFactory, bool isSlotNumberFixed)
        {
            IsSlotNumberFixed = isSlotNumberFixed;
            _root = new TreeNodeEx(this, new NCommand[0]);
            _interfaceModel = interfaceModel;

            // This must follow the assignment of _interfaceModel, because the text reads its slot
            // number. The display is one-based, so slot 0 shows as 1.
            UpdateTreeNodeText();

            _topView = headerFactory.CreateView(Resources.RadioNetworkParameters);

            // The view model gets the model plus four validators in the order its constructor
            // expects. The first is a composite that applies both a HexValueValidator(32) and a
            // range check from 1 to uint.MaxValue to the same string.
            _mainViewPresenter = new NetworkParametersViewModel
            (
                interfaceModel, 

                new CompositeValidator<string>(new IValidator<string>[]
	            {
		            new HexValueValidator(32),
                    new HexValueRangeValidator(1, uint.MaxValue)
	            }),

                new UshortValueValidator(0, ushort.MaxValue),
                new HexValueValidator(64),
                new HexValueValidator(128)
            );

            var networkSettingsView = new NetworkParametersView
            {
                DataContext = _mainViewPresenter
            };

            _mainView = new ElementHost
            {
                Dock = System.Windows.Forms.DockStyle.Fill
            };

            // The view is added to the host's children at Background priority, so this runs later,
            // when the dispatcher gets to it, and not during the constructor. The lambda is a
            // Func<int> because Children.Add returns the new child's index.
            networkSettingsView.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Func<int>(() => _mainView.HostContainer.Children.Add(networkSettingsView)));

            // The host is given the finished root node and returns the context commands to attach
            // to it.
            _root.ContextCommands.AddRange(host.GetContextCommands(_root));
        }

        public System.Windows.Forms.Control TopControl { get { return _topView; } }

        public System.Windows.Forms.Control Content { get { return _mainView; } }

        public void UpdateTreeNodeText()
        {
            _root.Text = string.Format(Resources.InterfaceNodeText, Resources.InterfaceType, _interfaceModel.SlotNumber + 1);
        }

        /// <summary>
        /// The view model is refreshed from the model even when the update sets an error, so the
        /// view always shows what the model now holds.
        /// </summary>
        public void UpdateModelFromParameters(out string error)
        {
            _interfaceModel.UpdateByParameters(out error);
            _mainViewPresenter.UpdateByModel();
        }

        public NTreeNode GetTreeNode() => _root;

        public IModelInfo GetModelInfo() => _interfaceModel;

        /// <summary>
        /// Only the view model's error flag is checked; the model itself is not validated here.
        /// </summary>
        public ValidationResult ValidateData()
        {
            if (_mainViewPresenter.HasError)
            {
                return new ValidationResult(Resources.ShouldFixParameterValues);
            }
            else
            {
                return ValidationResult.Success;
            }
        }

        public void Dispose()
        {
            // Repeated calls do nothing once the first call has finished.
            if (_disposed)
            {
                return;
            }

            if (!_topView.IsDisposed)
            {
                // The WPF children are cleared before each host is disposed, so the hosted content
                // is detached first. A host that is already disposed is skipped.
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

        public int SlotNumber => _interfaceModel.SlotNumber;

        public bool IsSlotNumberFixed { get; }

        /// <summary>
        /// Slot occupancy changes from other interfaces are ignored by this container.
        /// </summary>
        public void NotifyOnSlotOccupied(int slotNumber) { }

        public void NotifyOnSlotReleased(int slotNumber) { }

        private readonly TreeNodeEx _root;
        private readonly ElementHost _topView;
        private readonly ElementHost _mainView;
        private readonly INodeContainerContentPresenter _mainViewPresenter;
        private readonly InterfaceLoraModel _interfaceModel;
        private bool _disposed;
    }
}
