/*
 * Glue for the scheme editor. A factory creates presenters that let a label button pick a
 * variable. Two domain-event handlers keep the variables list, the drawing and the event
 * aggregator in step when a variable is renamed or changes type. The presenter takes its first
 * variable from a bound container and can swap it for one chosen through the selection service,
 * raising a "Value" change each time. The type-change handler records an undo action while history
 * is recording, retypes the ports of the elements that read or write the variable, and marks the
 * program for rebuild.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Commands;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.Infocommunication;
using ProgramRelayFBD.Properties;
using Point = System.Drawing.Point;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor
{
    public sealed class LabelButtonEditingPresenterFactory : ILabelButtonEditingPresenterFactory
    {
        private readonly ISelectVariableService _selectVariableService;
		private readonly BaseTablePagesFactory _tablePagesFactory;
	    public LabelButtonEditingPresenterFactory(ISelectVariableService selectVariableService, BaseTablePagesFactory tablePagesFactory)
        {
            _selectVariableService = selectVariableService;
	        _tablePagesFactory = tablePagesFactory;
        }
        /// <summary>
        /// The argument is ignored. Each call returns a new unbound presenter, and binding happens
        /// later through its DataBoundItem property.
        /// </summary>
        public ILabelButtonEditingPresenter Create(object dataBoundItem)
        {
            return new LabelButtonEditingPresenter(_selectVariableService, _tablePagesFactory);
        } 
    }
	
    internal sealed class VariableNameChangedHandler : IDomainEventHandler<VariableNameChangedEvent>
    {
        private readonly VariablesListPresenter _variablesListPresenter;
        private readonly CommandProcessor.IEventAggregator _eventAggregator;

        public VariableNameChangedHandler(VariablesListPresenter variablesListPresenter, CommandProcessor.IEventAggregator eventAggregator)
        {
            _variablesListPresenter = variablesListPresenter;
            _eventAggregator = eventAggregator;
        }

        public void Handle(VariableNameChangedEvent @event)
        {
            var variableInfo = @event.VariableInfo;
            _variablesListPresenter.UpdateNodeTextByVariable(variableInfo);
            // The rename goes out as a message event carrying the variable's name and unique id,
            // after the list node text has been updated.
            _eventAggregator.Publish(new ProgramRelayFbd.Messages.Events.VariableNameChangedEvent(variableInfo.NameVariable, variableInfo.UniqueId));
        }
    }

    internal sealed class VariableTypeChangedHandler : IDomainEventHandler<VariableTypeChangedEvent>
    {
        private readonly VariablesListPresenter _variablesListPresenter;
        private readonly DrawingDocument _drawingDocument;

        public VariableTypeChangedHandler(DrawingDocument drawingDocument, VariablesListPresenter variablesListPresenter)
        {
            if (drawingDocument == null) throw new ArgumentNullException("drawingDocument");
            _drawingDocument = drawingDocument;
            _variablesListPresenter = variablesListPresenter;
        }

        public void Handle(VariableTypeChangedEvent @event)
        {
            var variable = @event.VariableDescriptor;
            // Unnamed variables are ignored completely: nothing is recorded, no port is retyped
            // and the list and program are left untouched.
            if (string.IsNullOrEmpty(variable.NameVariable)) return;
            // The list holds all reading elements plus the single writing element, with nulls
            // dropped. For example, two readers and no writer give a count of 2.
            var portElements = variable.GetReadVariables().Concat(Enumerable.Repeat(variable.WritingElement, 1))
                .Where(item => item != null).ToList();
            var recorder =
                (HistoryManager)_drawingDocument.GetServiceOfType(typeof(HistoryManager));
            // The history service may be missing. The action, which carries the old and new type,
            // is recorded only when the service exists and is recording, and before any port
            // changes.
            if (recorder != null && recorder.Recorded)
                recorder.Record(new VariableTypeChangedAction(variable, @event.OldValue, @event.NewValue, this));
             
            // Views are refreshed only when some element was retyped. The list image update and
            // the program-update flag happen in every case for a named variable.
            if (portElements.Count > 0)
            {
                UpdateVariableElementsPortType(portElements, variable.TypeVariable);
                _drawingDocument.SmartRefreshAllViews();
            }
            _variablesListPresenter.UpdateNodeImageByVariable(variable);
            _drawingDocument.SetNeedUpdateProgram();
        }

        /// <summary>
        /// Each element is notified of the new type first, and then each of its ports gets that
        /// type as its line type.
        /// </summary>
        private static void UpdateVariableElementsPortType(IEnumerable<Element> elements, VariableType variableType)
        {
            foreach (var element in elements)
            {
                element.OnVariableTypeChanged(variableType);
                foreach (PortConnection port in element.Ports)
                    port.TypeLine = variableType;
            }
        }
    }

    internal sealed class LabelButtonEditingPresenter : MVP.BaseViewModel, ILabelButtonEditingPresenter
    {
        private readonly ISelectVariableService _selectVariableService;
		private readonly BaseTablePagesFactory _tablePagesFactory;
        private IVariableDescriptorContainer _variableDescriptorContainer;
		/// <summary>
		/// Before binding, Value is the shared empty instance rather than null.
		/// </summary>
		private IVariableDescriptor _value = EmptyVariableInfo.Instance;

		public LabelButtonEditingPresenter(ISelectVariableService selectVariableService, BaseTablePagesFactory tablePagesFactory)
        {
            _selectVariableService = selectVariableService;
	        _tablePagesFactory = tablePagesFactory;
        }

        public IVariableDescriptor Value
        {
            get
            {
                return _value;
            }
        }

        public object DataBoundItem
        {
            get
            {
				return _variableDescriptorContainer;
            }
            set
            {
                // Any value that is not an IVariableDescriptorContainer, null included, throws
                // ArgumentNullException.
                _variableDescriptorContainer = value as IVariableDescriptorContainer;
                if (_variableDescriptorContainer == null) throw new ArgumentNullException("value");
                // The first descriptor is used. A container with none yields null, so Text returns
                // an empty string.
                _value = _variableDescriptorContainer.GetVariableDescriptors().ElementAtOrDefault(0);
                OnPropertyChanged("Value");
            }
        }

        public string Text
        {
            get
            {
                return _value == null ? string.Empty : _value.NameVariable;
            }
        }

        /// <summary>
        /// If the user cancels selection, the OperationCanceledException is swallowed. Value stays
        /// as it was and no change is raised.
        /// </summary>
        public void SelectNewValue()
        {
            try
            {
                var varInfo =
                    _selectVariableService.SelectVariableFromCurrentDocument(_tablePagesFactory, null, Resources.String419, null);

                _value = varInfo.InfoVariable;
                OnPropertyChanged("Value");
            }
            catch (OperationCanceledException)
            {
            }
        }
    }
}
