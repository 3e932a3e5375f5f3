/*
 * Handles a click on an array pin shape during online debugging. It picks the values to show,
 * opens a value editor through a presenter, and then records or clears per-element fixation.
 * Handle reads the shape's stored ArrayDebugValue and chooses between the last entered bytes and
 * the shape's own values. It refuses to open the editor when the command buffer has no room and
 * nothing is fixed. After the editor is applied, the presenter's per-element flags decide the
 * outcome: either the shape goes back to its default state, or its debug value and entered bytes
 * are stored, its style is set and its value is frozen.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using DomainTemplates;
using Jalmenex.ExternalInterfaces;
using Jalmenex.MessageBox;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.OnlineDebugging;
using ProgramRelayFBD.DomainLayer.OnlineDebugging.Events;
using ProgramRelayFBD.DomainLayer.Simulation;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.OnlineDebugging
{
    internal class ArrayShapeClickHandler : IShapeValueClickHandler
    {
        private readonly DebugValueRepository _debugValueRepository;

        private readonly ILastEnteredValueRepository<byte[]> _lastEnteredValueRepository;

        private readonly SetPinShapeStyleService _setPinShapeStyleService;

        private readonly ICalculateCommandsBufferAvailableSizeService _calculateCommandsBufferAvailableSizeService;

        private readonly IArrayFixationAvailabilityService _arrayFixationAvailabilityService;

        private readonly IArrayStackLayoutFactory _arrayStackLayoutFactory;

        private readonly IFbValuePresenterFactory _fbValuePresenterFactory;
        
        private readonly IShowingMessage _showingMessage;

        /// <summary>
        /// Marks ArrayShape as the shape type this handler accepts; Handle throws
        /// InvalidOperationException for any other ShapeValue.
        /// </summary>
        public Type TargetType => typeof(ArrayShape);

        public ArrayShapeClickHandler(
            DebugValueRepository debugValueRepository,
            ILastEnteredValueRepository<byte[]> lastEnteredValueRepository,
            SetPinShapeStyleService setPinShapeStyleService,
            ICalculateCommandsBufferAvailableSizeService calculateCommandsBufferAvailableSizeService,
            IArrayFixationAvailabilityService arrayFixationAvailabilityService,
            IArrayStackLayoutFactory arrayStackLayoutFactory,
            IFbValuePresenterFactory fbValuePresenterFactory,
            IShowingMessage showingMessage)
        {
            _debugValueRepository = debugValueRepository ?? throw new ArgumentNullException(nameof(debugValueRepository));
            
            _lastEnteredValueRepository = lastEnteredValueRepository ?? throw new ArgumentNullException(nameof(lastEnteredValueRepository));
            
            _setPinShapeStyleService = setPinShapeStyleService ?? throw new ArgumentNullException(nameof(setPinShapeStyleService));
            
            _calculateCommandsBufferAvailableSizeService = calculateCommandsBufferAvailableSizeService ?? throw new ArgumentNullException(nameof(calculateCommandsBufferAvailableSizeService));
            
            _arrayFixationAvailabilityService = arrayFixationAvailabilityService ?? throw new ArgumentNullException(nameof(arrayFixationAvailabilityService));
            
            _arrayStackLayoutFactory = arrayStackLayoutFactory ?? throw new ArgumentNullException(nameof(arrayStackLayoutFactory));
            
            _fbValuePresenterFactory = fbValuePresenterFactory ?? throw new ArgumentNullException(nameof(fbValuePresenterFactory));

            _showingMessage = showingMessage ?? throw new ArgumentNullException(nameof(showingMessage));
        }

        public void Handle(ShapeValue shape, VariableType variableType, IWin32Window parentWindow)
        {
            var arrayShape = shape as ArrayShape ?? throw new InvalidOperationException();

            // A shape with no stored debug value, or one whose value is not an ArrayDebugValue,
            // gets an empty value built from the array's ranges and element type. This lets the
            // fixation checks below run without null handling.
            var currentDebugValue = _debugValueRepository.GetByPinShape(shape) as ArrayDebugValue
                                    ?? ArrayDebugValue.AsEmpty(arrayShape.ArrayType.Ranges, arrayShape.ArrayType.ElementType);

            var values = GetPreferredValues(currentDebugValue, arrayShape);

            var bufferAvailableSize = _calculateCommandsBufferAvailableSizeService.Calculate();

            var currentFixation = currentDebugValue.FixedValues.Any(value => value);

            // A full buffer blocks the editor only when no element is fixed yet. With at least one
            // fixed element, the editor still opens when the available size is zero or negative.
            if (bufferAvailableSize <= 0 && !currentFixation)
            {
                _showingMessage.ShowMessage(
                    Resources.CommandBlockBufferOverflow,
                    MessageBoxButtons.OK,
                    JalmenexSystemImages.Exclamation,
                    parentWindow);

                return;
            }

            var layout = _arrayStackLayoutFactory.Create(arrayShape.DebugElementType);

            var canFixation = _arrayFixationAvailabilityService.CanEnableFixation(arrayShape, arrayShape.ArrayType.Ranges, layout);

            var presenter = _fbValuePresenterFactory.CreateArrayPresenter(
                arrayShape,
                values, 
                shape.ElementTitle,
                arrayShape.ArrayType, 
                layout,
                bufferAvailableSize, 
                canFixation);
            
            // The stored per-element flags are copied to the presenter before ChangeValue, so the
            // editor starts from them.
            UpdateFixation(currentDebugValue, presenter);

            // A false result applies nothing: a command block rebuild is requested, and the stored
            // debug value, entered bytes and style stay as they were.
            if (!presenter.ChangeValue(parentWindow))
            {
                DomainEvents.Raise(new CommandBlockRebuildRequestedEvent());

                return;
            }

            presenter.UpdateWriteDebuggingCommandsAfterApply();

            // The branch follows the presenter's flags after editing, not the stored ones. If no
            // element is fixed (or there are no flags at all, since All over nothing is true), the
            // fixed writing is removed.
            if (ShouldRemoveFixedWriting(presenter))
            {
                HandleForUnfixedValue(arrayShape, presenter);

                return;
            }

            HandleForFixedValue(arrayShape, presenter);
        }

        /// <summary>
        /// Sets a three-state overall flag: true when every element is fixed, false when none is,
        /// and null when they are mixed. For example, {true, false, true} gives null. An empty flag
        /// sequence passes the first All check and gives true.
        /// </summary>
        private static void UpdateFixation(ArrayDebugValue currentDebugValue, IFbArrayValuePresenter presenter)
        {
            presenter.FixationByValues = currentDebugValue.FixedValues;

            if (currentDebugValue.FixedValues.All(value => value))
            {
                presenter.IsFixedValue = true;

                return;
            }

            if (currentDebugValue.FixedValues.All(value => !value))
            {
                presenter.IsFixedValue = false;

                return;
            }

            presenter.IsFixedValue = null;
        }

        /// <summary>
        /// Removes the stored entered bytes and debug value for the shape and restores its default
        /// style. It then unfreezes the shape before SetNewValue writes the presenter's value.
        /// </summary>
        private void HandleForUnfixedValue(ArrayShape arrayShape, IFbArrayValuePresenter presenter)
        {
            _lastEnteredValueRepository.RemoveBy(arrayShape);

            _debugValueRepository.RemoveValue(arrayShape);

            _setPinShapeStyleService.SwitchToDefaultState(arrayShape);

            arrayShape.UnfreezeChangeValue();
            
            arrayShape.SetNewValue(presenter.GetDebugValue().Value);
        }

        /// <summary>
        /// Stores the entered bytes so GetPreferredValues can restore them, then saves the
        /// presenter's debug value. The style comes from that debug value's flags: all fixed gives
        /// the fix state, a mix gives the partial state, and none fixed gives the waiting state.
        /// The value is set before FreezeChangeValue is called.
        /// </summary>
        private void HandleForFixedValue(ArrayShape arrayShape, IFbArrayValuePresenter presenter)
        {
            _lastEnteredValueRepository.Store(arrayShape, presenter.Values);

            var debugValue = presenter.GetDebugValue();

            _debugValueRepository.Add(arrayShape, debugValue);

            arrayShape.SetNewValue(debugValue.Value);

            if (debugValue.FixedValues.All(value => value))
            {
                _setPinShapeStyleService.SwitchToFixState(arrayShape);
            }
            else
            {
                if (debugValue.FixedValues.Any(value => value) 
                    && debugValue.FixedValues.Any(value => !value))
                {
                    _setPinShapeStyleService.SwitchToPartialFixState(arrayShape);
                }
                else
                {
                    _setPinShapeStyleService.SwitchToWaitingState(arrayShape);
                }
            }

            arrayShape.FreezeChangeValue();
        }

        private static bool ShouldRemoveFixedWriting(IFbArrayValuePresenter presenter) => presenter.FixationByValues.All(value => !value);

        /// <summary>
        /// Returns the last entered bytes only when at least one element is already fixed and Load
        /// returns a non-null entry. Otherwise it returns the shape's current Values.
        /// </summary>
        private byte[] GetPreferredValues(ArrayDebugValue debugValue, ArrayShape pinShape)
        {
            var shouldRestoreLastEnteredValue = debugValue.FixedValues.Any(value => value);

            if (shouldRestoreLastEnteredValue)
            {
                var restoredLastEnteredValue = _lastEnteredValueRepository.Load(pinShape);
                if (restoredLastEnteredValue != null)
                {
                    return restoredLastEnteredValue;
                }
            }

            return pinShape.Values;
        }
    }
}
