using System;
using System.Linq;
using Nevron.GraphicsCore;
using DomainTemplates;
using Jalmenex.Compiling;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.DomainLayer.ST.Events;
using ProgramRelayFBD.Factories;

namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements
{
    /// <summary>
    /// Экземпляр функционального блока ST из библиотеки проекта. Код вызова собирает обработчик
    /// события <see cref="FunctionBlockBuildingStartedEvent"/>.
    /// </summary>
    [Serializable]
    public sealed class StFunctionBlockElement : ElementBlock
    {
        private Guid _functionBlockUId;
        private Guid _lastModificationId;

        [NonSerialized]
        private bool _isObsolete;

        private StFunctionBlockElement(string name, string description, Guid functionBlockUId, ElementBaseDirector director, Guid lastModificationId)
            : base(name, director, new NPointF(), false, FB.ProgramCall)
        {
            descriptor = description;
            _functionBlockUId = functionBlockUId;
            _lastModificationId = lastModificationId;
            property = new PropertyElement(this);
        }

        private StFunctionBlockElement(StFunctionBlockElementSnapshot snapshot, ElementBaseDirector director)
            : base(snapshot.ElementBlockSnapshot, director)
        {
            _functionBlockUId = snapshot.FunctionBlockUId;
            _lastModificationId = snapshot.LastModificationId;
            property = new PropertyElement(this, snapshot.ElementBlockSnapshot.ElementSnapshot);
        }

        /// <summary>
        /// Идентификатор функционального блока в библиотеке.
        /// </summary>
        public Guid FunctionBlockUId => _functionBlockUId;

        /// <summary>
        /// Идентификатор изменения интерфейса блока, с которым построен экземпляр.
        /// </summary>
        public Guid LastModificationId => _lastModificationId;

        public static StFunctionBlockElement Create(string name, string description, Guid functionBlockUId, ElementBaseDirector director, Guid lastModificationId)
        {
            var element = new StFunctionBlockElement(name, description, functionBlockUId, director, lastModificationId);
            element.Initialize();
            return element;
        }

        internal static StFunctionBlockElement FromSnapshot(StFunctionBlockElementSnapshot snapshot)
        {
            var element = new StFunctionBlockElement(snapshot, MacroBlocksDirector.FromSnapshot(snapshot.FunctionalBlocksDirectorSnapshot));
            element.InitializeBySnapshot(snapshot.ElementBlockSnapshot.ElementSnapshot);
            return element;
        }

        internal StFunctionBlockElementSnapshot CreateSnapshot()
        {
            return new StFunctionBlockElementSnapshot(CreateElementBlockSnapshot(), _functionBlockUId, _lastModificationId,
                ((FunctionalBlocksBaseDirector)_buildDirector).CreateSnapshot(), title);
        }

        /// <summary>
        /// Отмечает, что интерфейс блока изменился после построения экземпляра: его надо обновить.
        /// </summary>
        public void MarkAsObsolete()
        {
            _isObsolete = true;
            ChangeStyleSheet(GetStyleName());
        }

        /// <summary>
        /// Имя функционального блока изменилось в библиотеке: блок показывает новое имя.
        /// </summary>
        public void UpdateTitleId(string newName)
        {
            Title = newName;
        }

        /// <summary>
        /// Функциональный блок заменен в библиотеке другим: блок вызывает новый.
        /// </summary>
        public void UpdateFunctionBlockUId(Guid newUId)
        {
            _functionBlockUId = newUId;
        }

        internal override string GetStyleName() => _isObsolete ? Native.STYLE_QUESTION : base.GetStyleName();

        /// <summary>
        /// Выходы блока читаются из его экземпляра во временные переменные, каждый в свою; блок,
        /// которому нужен выход, загружает его переменную после вызова блока.
        /// </summary>
        internal override Element GetElementFromPort(PortConnection port, IDrawingDocumentRepository drawingDocumentRepo, DataCompiler dataCompiler)
        {
            if (port.TypePort != PortType.Output)
                return this;

            foreach (var output in PortConnections.Where(item => item.TypePort == PortType.Output))
            {
                var state = dataCompiler.GetPortState(output);
                state.LoadingVariable ??= dataCompiler.CreateTemporaryVariableElement(output.TypeLine);
            }
            return new ElementThatLoadFromPortVariable(this, port.UniqueId);
        }

        protected override void BuildToProgram(ProgramCode program, Jalmenex.Compiling.ICompiler compiler, ISynchronizationContext context)
        {
            DomainEvents.Raise(new FunctionBlockBuildingStartedEvent(this, program, context));
        }
    }
}
