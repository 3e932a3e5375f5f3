using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Nevron.Diagram;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;

namespace ProgramRelayFBD
{
    public abstract partial class Element : IDisposable
    {
        #region Жизнь блока в документе

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Отписывает свойства блока от событий их значений.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
                property?.DetachFromEvents();
        }

        /// <summary>
        /// Вызывается, когда блок вставлен в документ.
        /// </summary>
        public virtual Task OnInsertedElement(IInitializeElementService initializeElementService)
        {
            UpdateToolTip();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Вызывается, когда блок вставлен в документ из буфера обмена.
        /// </summary>
        internal virtual void OnPastedToDocument()
        {
        }

        /// <summary>
        /// Вызывается перед удалением блока из документа; связи блока остаются для отмены удаления.
        /// </summary>
        internal virtual void OnRemovingElement()
        {
        }

        /// <summary>
        /// Доводит блок до рабочего состояния после загрузки документа.
        /// </summary>
        public Task InitializeAfterDeserializedAsync()
        {
            OnAfterDeserialized();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Восстанавливает после загрузки документа то, что зависит от других блоков.
        /// </summary>
        protected virtual void OnAfterDeserialized()
        {
            UpdateToolTip();
        }

        [OnDeserialized]
        private void OnElementDeserialized(StreamingContext context)
        {
            CreateNonSerializedObjects();
        }

        /// <summary>
        /// Текст подсказки над блоком: его комментарий.
        /// </summary>
        protected virtual string GetToolTipContent() => property?.Comment;

        /// <summary>
        /// Обновляет подсказку над блоком.
        /// </summary>
        protected void UpdateToolTip()
        {
            var interactivity = Style?.InteractivityStyle;
            if (interactivity != null)
                interactivity.Tooltip = GetToolTipContent();
        }

        #endregion

        #region Анализ схемы

        /// <summary>
        /// Блоки, которые надо разобрать до этого блока, хотя линии их с ним не соединяют: по
        /// умолчанию связанные с ним общей переменной.
        /// </summary>
        protected virtual IEnumerable GetLinkedElementsForAnalise(DataCompiler data, PortConnection port)
        {
            return GetLinkedElements();
        }

        /// <summary>
        /// Связанные блоки, которые ещё не разобраны: блок входит в программу один раз.
        /// </summary>
        internal IList<NShape> GetElementsForAnalysis(DataCompiler data, PortConnection port = null)
        {
            return GetLinkedElementsForAnalise(data, port).OfType<NShape>()
                .Where(item => !data.ListElements.Contains(item as Jalmenex.Compiling.IBuildingElement)).ToList();
        }

        /// <summary>
        /// Входы блока, от которых анализ идёт к предыдущим блокам.
        /// </summary>
        internal virtual IEnumerable<PortConnection> GetAnalyzingInputPorts(DataCompiler dataCompiler)
        {
            return PortConnections.Where(port => port.TypePort == PortType.Input).OrderBy(port => port.Id);
        }

        #endregion
    }
}
