using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DomainTemplates;
using Jalmenex.Compiling;
using Jalmenex.ProgrammableRelay;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.DomainLayer.Simulation;

namespace ProgramRelayFBD.DomainLayer.Compilers
{
    /// <summary>
    /// Базовый компилятор схемы FBD в программу реле. Разбор схемы и выбор генератора делает
    /// компилятор серии реле; базовый собирает элементы программы в состоянии записи или
    /// симуляции, пишет код программы в поток и выполняет шаги симуляции.
    /// </summary>
    public abstract class BaseCompiler : Jalmenex.Compiling.ICompiler, ISimulationModeCompiler
    {
        protected readonly NDrawingDocument _document;
        protected readonly DeviceDescription _deviceDescription;
        protected readonly List<IConfigurationParameters> _configParameters = new List<IConfigurationParameters>();
        protected readonly IFormView _mainForm;

        private readonly object _stepLock = new object();
        private ICompilerState _state = new DefaultCompilerState();
        private bool _simulatorModeEnabled;
        private TimeSpan _simulatorTime;
        private IDisposable _simulatorTimeRegistration;

        protected BaseCompiler(NDrawingView view, DeviceDescription deviceDescription, IFormView mainForm)
        {
            _document = (view ?? throw new ArgumentNullException(nameof(view))).Document;
            _deviceDescription = deviceDescription ?? throw new ArgumentNullException(nameof(deviceDescription));
            _mainForm = mainForm;
        }

        /// <summary>
        /// Программа схемы разобрана и собрана.
        /// </summary>
        public event EventHandler<ProgramItem> CompletedAnalysis;

        /// <summary>
        /// Шаг симуляции начинается.
        /// </summary>
        public event EventHandler<ProgramItem> BeforeRunningStep;

        /// <summary>
        /// Шаг симуляции выполнен.
        /// </summary>
        public event EventHandler<ProgramItem> AfterRunningStep;

        /// <summary>
        /// Шаг симуляции завершился ошибкой, симуляция остановлена.
        /// </summary>
        public event EventHandler SimulatorStoped;

        /// <summary>
        /// Разбор схемы и сборка программы в поток.
        /// </summary>
        public abstract Task<ProgramItem> CompilingAsync(Stream stream, CancellationToken cancellationToken, Action<Element> getElement);

        /// <summary>
        /// Сбрасывает отметки элементов с ошибками прошлой компиляции.
        /// </summary>
        protected abstract void ResetListErrorElements();

        /// <summary>
        /// Компиляция схемы в поток. <paramref name="getElement"/> получает каждый разобранный элемент.
        /// </summary>
        public Task<ProgramItem> RunAsync(Stream stream, Action<Element> getElement = null, CancellationToken cancellationToken = default)
        {
            _configParameters.Clear();
            ResetListErrorElements();
            return CompilingAsync(stream, cancellationToken, getElement);
        }

        public IEnumerable<IConfigurationParameters> GetConfigurationParameters() => _configParameters;

        /// <summary>
        /// Следующие сборки программы идут для симуляции: вокруг кода элементов собирается код
        /// их входов и выходов в симуляторе, время симуляции идет от нуля.
        /// </summary>
        public void EnableSimulatorMode()
        {
            _simulatorTimeRegistration?.Dispose();
            _simulatorTime = TimeSpan.Zero;
            _simulatorTimeRegistration = DomainEvents.RegisterHandler<SimulatorCurrentTimeChangedEvent>(ev => _simulatorTime = ev.CurrentTime);
            _state = new SimulateCompilerState(_document, _mainForm);
            _simulatorModeEnabled = true;
        }

        /// <summary>
        /// Следующие сборки программы идут для отладки на приборе: состояние собирает команды
        /// отладки элементов.
        /// </summary>
        public void EnableOnlineDebuggingMode(ICompilerState state)
        {
            _state = state ?? throw new ArgumentNullException(nameof(state));
        }

        /// <summary>
        /// Шаг симуляции: код элементов программы выполняется заново на ее стеке.
        /// </summary>
        public Task StepRunning(ProgramItem programItem, CancellationToken cancellationToken)
        {
            if (programItem == null)
            {
                throw new ArgumentNullException(nameof(programItem));
            }

            return Task.Factory.StartNew(() =>
            {
                lock (_stepLock)
                {
                    try
                    {
                        BeforeRunningStep?.Invoke(this, programItem);
                        BuildElements(programItem, cancellationToken);
                        AfterRunningStep?.Invoke(this, programItem);
                    }
                    catch
                    {
                        _simulatorTimeRegistration?.Dispose();
                        _simulatorTimeRegistration = null;
                        SimulatorStoped?.Invoke(this, EventArgs.Empty);
                        throw;
                    }
                }
            }, cancellationToken, TaskCreationOptions.None, TaskScheduler.Default);
        }

        /// <summary>
        /// Собирает элементы программы и пишет в поток код программ генератора и генератора
        /// логики, в порядке их создания; сообщает, сколько блоков, переменных и памяти прибора
        /// заняла программа.
        /// </summary>
        protected void Compiling(Generator generator, ProgramItem programItem, Stream stream, CancellationToken cancellationToken)
        {
            BuildElements(programItem, cancellationToken);

            var programs = new[] { generator, programItem.Program.Generator }
                .Distinct()
                .SelectMany(item => item.GetPrograms());
            foreach (var program in programs)
            {
                byte[] code = program.GetCode().Select(item => (byte)item).ToArray();
                stream.Write(code, 0, code.Length);
            }

            var used = programItem.Program.Generator;
            DomainEvents.RaiseWithDeferredCreation(() => new MemorySizeUsedChangedEvent(used.UsedCountFB, used.GetVariables().Count(),
                used.GetUsedMemory(StorageType.Ram), used.GetUsedMemory(StorageType.Rom), used.GetUsedMemory(StorageType.Retain), null));
        }

        protected void FireCompletedAnalysis(ProgramItem programItem)
        {
            CompletedAnalysis?.Invoke(this, programItem);
        }

        private void BuildElements(ProgramItem programItem, CancellationToken cancellationToken)
        {
            _state.HandleStartBuilding();
            foreach (IBuildingElement element in programItem.Elements)
            {
                cancellationToken.ThrowIfCancellationRequested();
                _state.HandleBuildElement(element, programItem.Program, this);
            }

            _state.HandleFinishBuilding();
        }

        #region ICompiler

        /// <summary>
        /// На реле без контейнеров переменная входа и есть вход: код разбора битов входа не нужен.
        /// </summary>
        public virtual void GenerateDemultiplexerCode(int variableId, GlobalVariableIndex globalVariableIndex, ProgramCode program, ISynchronizationContext context)
        {
        }

        /// <summary>
        /// На реле без контейнеров значение входа уже находится в его переменной.
        /// </summary>
        public virtual void AddInputValuePullingCode(BaseVariable variable, GlobalVariableIndex globalVariableIndex, ProgramCode program, ISynchronizationContext context)
        {
        }

        /// <summary>
        /// Отмечает на схеме элемент, на котором компиляция нашла ошибку.
        /// </summary>
        public void AddElementWithError(IBuildingElement element, Jalmenex.Compiling.ClassError category)
        {
            if (_document is DrawingDocument document && element is Element drawingElement)
            {
                document.AddErrorElement(drawingElement, category);
            }
        }

        public bool GetSimulatorModeEnabled() => _simulatorModeEnabled;

        public TimeSpan GetSimulatorTime() => _simulatorTime;

        /// <summary>
        /// Дата и время часов симуляции.
        /// </summary>
        public DateTime GetSimulatorDateTime() => _mainForm.GetSimulatorDateTimeProvider().GetCurrentDateTime();

        #endregion
    }
}
