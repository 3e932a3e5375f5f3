using System;
using System.Linq;
using Nevron.GraphicsCore;
using DomainTemplates;
using Jalmenex.Compiling;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ST.Events;
using ProgramRelayFBD.Factories;

namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements
{
    /// <summary>
    /// Блок, который вызывает функцию ST из библиотеки проекта. Код вызова собирает обработчик
    /// события <see cref="FunctionBuildingStartedEvent"/>.
    /// </summary>
    [Serializable]
    public sealed class StFunctionElement : ElementBlock
    {
        private Guid _functionUId;
        private Guid _lastModificationId;

        [NonSerialized]
        private bool _isObsolete;

        private StFunctionElement(string name, string description, Guid functionUId, ElementBaseDirector director, Guid lastModificationId)
            : base(name, director, new NPointF(), false, FB.Call)
        {
            descriptor = description;
            _functionUId = functionUId;
            _lastModificationId = lastModificationId;
            property = new PropertyElement(this);
        }

        private StFunctionElement(StFunctionElementSnapshot snapshot, ElementBaseDirector director)
            : base(snapshot.ElementBlockSnapshot, director)
        {
            _functionUId = snapshot.FunctionUId;
            _lastModificationId = snapshot.LastModificationId;
            property = new PropertyElement(this, snapshot.ElementBlockSnapshot.ElementSnapshot);
        }

        /// <summary>
        /// Идентификатор функции в библиотеке.
        /// </summary>
        public Guid FunctionUId => _functionUId;

        /// <summary>
        /// Идентификатор изменения интерфейса функции, с которым построен блок.
        /// </summary>
        public Guid LastModificationId => _lastModificationId;

        public static StFunctionElement Create(string name, string description, Guid functionUId, ElementBaseDirector director, Guid lastModificationId)
        {
            var element = new StFunctionElement(name, description, functionUId, director, lastModificationId);
            element.Initialize();
            return element;
        }

        internal static StFunctionElement FromSnapshot(StFunctionElementSnapshot snapshot)
        {
            var element = new StFunctionElement(snapshot, MacroBlocksDirector.FromSnapshot(snapshot.FunctionalBlocksDirectorSnapshot));
            element.InitializeBySnapshot(snapshot.ElementBlockSnapshot.ElementSnapshot);
            return element;
        }

        internal StFunctionElementSnapshot CreateSnapshot()
        {
            return new StFunctionElementSnapshot(CreateElementBlockSnapshot(), _functionUId, _lastModificationId,
                ((FunctionalBlocksBaseDirector)_buildDirector).CreateSnapshot(), title);
        }

        /// <summary>
        /// Отмечает, что интерфейс функции изменился после построения блока: блок надо обновить.
        /// </summary>
        public void MarkAsObsolete()
        {
            _isObsolete = true;
            ChangeStyleSheet(GetStyleName());
        }

        /// <summary>
        /// Имя функции изменилось в библиотеке: блок показывает новое имя.
        /// </summary>
        public void UpdateTitleId(string newName)
        {
            Title = newName;
        }

        /// <summary>
        /// Функции заменена в библиотеке другой: блок вызывает новую.
        /// </summary>
        public void UpdateFunctionUid(Guid newUId)
        {
            _functionUId = newUId;
        }

        internal override string GetStyleName() => _isObsolete ? Native.STYLE_QUESTION : base.GetStyleName();

        protected override void BuildToProgram(ProgramCode program, Jalmenex.Compiling.ICompiler compiler, ISynchronizationContext context)
        {
            DomainEvents.Raise(new FunctionBuildingStartedEvent(this, program, context));
        }

        /// <summary>
        /// The function's result stays on the stack for the block it goes to; its value shape shows it.
        /// </summary>
        public override void SimulationOutput(ProgramCode program, Jalmenex.Compiling.ICompiler compiler, ISynchronizationContext context)
        {
            Simulation.SimulateCompilerState.ShowValue(OutputValueShapes.FirstOrDefault(), program.Stack.Peek().Value, context);
        }
    }
}
