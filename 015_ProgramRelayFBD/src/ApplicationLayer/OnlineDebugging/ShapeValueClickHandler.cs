/*
 * Handles a click on a value shape during online debugging by letting the user enter a value and
 * recording it as a waiting or fixed debug value. Handle reads the pin's current debug value and
 * builds a presenter seeded with a preferred text. After a confirmed edit it either clears a
 * previously fixed value or stores the new one. Either way it updates the last-entered value
 * repository, the pin style and the shape's frozen state, then raises a domain event.
 */
using DomainTemplates;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.OnlineDebugging;
using ProgramRelayFBD.DomainLayer.OnlineDebugging.Events;
using ProgramRelayFBD.DomainLayer.Simulation;
using System;
using System.Windows.Forms;

namespace ProgramRelayFBD.ApplicationLayer.OnlineDebugging
{
    internal class ShapeValueClickHandler : IShapeValueClickHandler
    {
        private readonly DebugValueRepository _debugValueRepository;
        private readonly IElementRepository _elementRepository;
        private readonly ILastEnteredValueRepository<string> _lastEnteredValueRepository;
        private readonly SetPinShapeStyleService _setPinShapeStyleService;
        private readonly IFbValuePresenterFactory _fbValuePresenterFactory;
        private readonly IShowingMessage _showingMessage;

        public Type TargetType => typeof(ShapeValue);

        public ShapeValueClickHandler(
            DebugValueRepository debugValueRepository,
            IElementRepository elementRepository,
            ILastEnteredValueRepository<string> lastEnteredValueRepository,
            SetPinShapeStyleService setPinShapeStyleService,
            IFbValuePresenterFactory fbValuePresenterFactory,
            IShowingMessage showingMessage)
        {
            _debugValueRepository = debugValueRepository ?? throw new ArgumentNullException(nameof(debugValueRepository));
            _elementRepository = elementRepository ?? throw new ArgumentNullException(nameof(elementRepository));
            _lastEnteredValueRepository = lastEnteredValueRepository ?? throw new ArgumentNullException(nameof(lastEnteredValueRepository));
            _setPinShapeStyleService = setPinShapeStyleService ?? throw new ArgumentNullException(nameof(setPinShapeStyleService));
            _fbValuePresenterFactory = fbValuePresenterFactory ?? throw new ArgumentNullException(nameof(fbValuePresenterFactory));
            _showingMessage = showingMessage ?? throw new ArgumentNullException(nameof(showingMessage));
        }

        public void Handle(ShapeValue pinShape, VariableType variableType, IWin32Window parentWindow)
        {
            // A pin with empty or whitespace text only gets a message, and no dialog opens.
            if(string.IsNullOrWhiteSpace(pinShape.Text))
            {
                _showingMessage.ShowMessage(Properties.Resources.CanNotPutReadCommandIntoCommandBlock, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation, parentWindow);
                return;
            }

            // A missing repository entry becomes DebugValue.Empty, so later reads of Fixed need no
            // null check.
            var debugValue = _debugValueRepository.GetByPinShape(pinShape) ?? DebugValue.Empty;

            var element = _elementRepository.FindByUniqueId(pinShape.ElementId);
            var preferredStringValue = GetPreferredValue(debugValue, pinShape, variableType);
            var presenter = _fbValuePresenterFactory.CreatePresenter(variableType, preferredStringValue, element);
            presenter.IsFixedValue = debugValue.Fixed;

            // If ChangeValue returns false, all state is left unchanged.
            if(!presenter.ChangeValue(parentWindow))
            {
                return;
            }

            // Removal happens only when the pin was fixed and the user turned the fixed flag off;
            // the presenter's value is still written to the shape.
            if(ShouldRemoveFixedWriting(debugValue, presenter))
            {
                _lastEnteredValueRepository.RemoveBy(pinShape);
                _debugValueRepository.RemoveValue(pinShape);
                _setPinShapeStyleService.SwitchToDefaultState(pinShape);
                pinShape.UnfreezeChangeValue();
                pinShape.SetNewValue(presenter.GetDebugValue(0).Value);
                DomainEvents.Raise(new FixDebugValueWasRemovedFromRepositoryEvent());
                return;
            }

            // The entered text is stored so that a later click on a fixed pin can offer it again
            // through GetPreferredValue.
            _lastEnteredValueRepository.Store(pinShape, presenter.Value);

            var newDebugValue = presenter.GetDebugValue(0);
            _debugValueRepository.Add(pinShape, newDebugValue);
            pinShape.SetNewValue(newDebugValue.Value);
            if(newDebugValue.Fixed)
            {
                _setPinShapeStyleService.SwitchToFixState(pinShape);
            }
            else
            {
                _setPinShapeStyleService.SwitchToWaitingState(pinShape);
            }

            // The shape stays frozen after every stored value; in this class only the removal
            // branch unfreezes it.
            pinShape.FreezeChangeValue();
            DomainEvents.Raise(new DebugValueWasAddedToRepositoryEvent(pinShape));
        }

        /// <summary>
        /// True only when a fixed value already exists and the dialog returned with the fixed flag
        /// cleared.
        /// </summary>
        private static bool ShouldRemoveFixedWriting(DebugValue currentDebugValue, IFbValuePresenter presenter) =>
            currentDebugValue.Fixed && !presenter.IsFixedValue;

        /// <summary>
        /// Chooses the text first shown in the dialog: for a fixed pin, the last entered text if
        /// one is stored; otherwise the pin text, normalized to an integer for FB and TP types.
        /// </summary>
        private string GetPreferredValue(DebugValue debugValue, ShapeValue pinShape, VariableType valueType)
        {
            if(debugValue.Fixed)
            {
                var lastFixedValue = _lastEnteredValueRepository.Load(pinShape);
                if(lastFixedValue != null)
                {
                    return lastFixedValue;
                }
            }

            switch(valueType)
            {
                case VariableType.FB:
                case VariableType.TP:
                    {
                        // Example: text "12" yields "12", while "1.5" fails to parse and yields
                        // "0".
                        var parsed = int.TryParse(pinShape.Text, out var intValue);
                        return (parsed ? intValue : 0).ToString();
                    }

                default:
                    return pinShape.Text;
            }
        }
    }
}
