using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Jalmenex.Compiling;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.DomainLayer.Interfaces;
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.ApplicationLayer.Simulation;

/// <summary>
/// Компонент для управления процессом симуляции устройства.
/// </summary>
public interface ISimulationComponent
{
    /// <summary>
    /// Сбрасывает симуляцию устройства.
    /// </summary>
    /// <param name="simulationService">Сервис управлением симуляцией устройства.</param>
    /// <param name="drawingDocument">Рабочая область схемы.</param>
    /// <param name="compiler">Компилятор устройства.</param>
    Task ResetSimulation(DrawingSimulationService simulationService, DrawingDocument drawingDocument, BaseCompiler compiler);

    /// <summary>
    /// Включает симуляцию устройства.
    /// </summary>
    /// <param name="simulationService">Сервис управлением симуляцией устройства.</param>
    /// <param name="drawingDocument">Рабочая область схемы.</param>
    /// <param name="compiler">Компилятор устройства.</param>
    /// <param name="addValueShapesService">Сервис добавления фигур отображения значения.</param>
    /// <param name="ownerWindow">Владелец окна</param>
    Task EnableModeSimulatorAsync(DrawingSimulationService simulationService, DrawingDocument drawingDocument, BaseCompiler compiler,
        AddValueShapesService addValueShapesService, IWin32Window ownerWindow);

    /// <summary>
    /// Отключает симуляцию устройства.
    /// </summary>
    void DisableModeSimulator(DrawingSimulationService simulationService, DrawingDocument drawingDocument);

    /// <summary>
    /// Stores the cancellation source for the simulator and returns a source.
    /// </summary>
    CancellationTokenSource SetSimulatorCancellation(CancellationTokenSource cancellationSource);
    /// <summary>
    /// Pauses the simulator.
    /// </summary>
    void PauseSimulator();

    /// <summary>
    /// Starts continuous runtime simulation.
    /// </summary>
    void StartRuntimeModeSimulator();

    /// <summary>
    /// Hooks the simulated elements to compiler events so they follow the simulation.
    /// </summary>
    void AttachElementCollectionToCompilerEvents(ICollection<Element> simulateElements, DrawingSimulationService simulationService, BaseCompiler compiler);

    /// <summary>
    /// Same registration of mouse actions as IRegisterMouseActionService.
    /// </summary>
    void RegisterMouseActionByElements(IEnumerable<Element> elements, IElementMouseActionService elementMouseActionService, Nevron.Diagram.NDocument document);

    /// <summary>
    /// Creates the command running one simulation step.
    /// </summary>
    AsyncActionCommand CreateStepCommand(ProgramItem programItem, BaseCompiler compiler, IWatchPanelPresenter watchPanelPresenter);

    /// <summary>
    /// The Notify methods report simulator state changes.
    /// </summary>
    void NotifyOnInitialValue();
    void NotifyOnSimulationModeReset();
    void NotifyOnSimulationModeStepByStep();
    void NotifyOnSimulationModeStart(IWin32Window owner);
}
