using System;
using System.Collections.Generic;
using System.Threading;
using Nevron.Diagram;
using Jalmenex.Compiling;
using Jalmenex.Compiling.Export;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ST.Events;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.DomainLayer.Simulation
{
    /// <summary>
    /// Build state for simulation: each element gets simulation input and output code around its
    /// own build, and post-build actions run on the UI thread.
    /// </summary>
    internal sealed class SimulateCompilerState : ICompilerState, ISynchronizationContext
    {
        private readonly SynchronizationContext _syncContext;
        // Действия производимые после компиляции схемного кода перед симуляцией (например добавления графиков на диаграмму).
        private List<Action> _postBuildActions;
        private readonly NDrawingDocument _drawingDocument;
        private readonly IFormView _mainForm;

        public SimulateCompilerState(NDrawingDocument drawingDocument, IFormView mainForm)
        {
            _drawingDocument = drawingDocument;
            _mainForm = mainForm;
            // Captured at construction, so this object must be created on the UI thread for Post
            // to reach it.
            _syncContext = SynchronizationContext.Current;
            _postBuildActions = new List<Action>();
        }

        public void HandleStartBuilding()
        {
            _postBuildActions.Clear();
        }

        public void HandleBuildElement(IBuildingElement builder, ProgramCode program, Jalmenex.Compiling.ICompiler compiler)
        {
            builder.SimulationInput(program, compiler, this);
            // Each output of an ST function block is on the top of the stack while the block's step
            // loads it, and its value shape shows it then.
            using (DomainTemplates.DomainEvents.RegisterHandler<FunctionBlockOutputLoadedEvent>(ev =>
                ShowValue(ev.PinShape, program.Stack.Peek().Value, this)))
            {
                builder.Build(program, compiler, this);
            }
            builder.SimulationOutput(program, compiler, this);
        }

        /// <summary>
        /// The value shape of a pin shows the value once the build has ended; array pins show none.
        /// </summary>
        internal static void ShowValue(ShapeValue shape, byte[] value, ISynchronizationContext context)
        {
            if (shape == null || shape.TypeValue == VariableType.DeviceArray)
                return;
            context.Post(() =>
            {
                shape.SetNewValue(value);
                shape.Visible = true;
            });
        }

        /// <summary>
        /// Успешная компиляция последнего блока компиляции.
        /// <para />
        /// Выполняется действия производимые после компиляции схемного кода перед симуляцией.
        /// </summary>
        public void HandleFinishBuilding()
        {
            // The list is swapped atomically so actions queued during a later build never join
            // this batch.
            List<Action> postBuildActions = Interlocked.Exchange(ref _postBuildActions, new List<Action>());
            _syncContext.Post(_ =>
            {
                try
                {
                    foreach (Action item in postBuildActions)
                    {
                        item.Invoke();
                    }
                    // Синхронное обновление. Без этого симуляция вывод симуляции на экран (на данный момент только в части), будет некорректным.
                    // Этот метод вызывается с UI потока - взято из документации к методу.
                    _drawingDocument.SmartRefreshAllViews();
                }
                catch (Exception ex)
                {
                    String exceptionMessage = ex.GetBaseException().ToString();
                    _mainForm.SetExclamationMessage(exceptionMessage);
                }

            }, null);
        }

        /// <summary>
        /// Only queues the action; it runs at the end of the build.
        /// </summary>
        public void Post(Action action)
        {
            _postBuildActions.Add(action);
        }
    }
}
