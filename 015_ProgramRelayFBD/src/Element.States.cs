using System;
using System.Linq;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.GraphicsCore;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.Factories;

namespace ProgramRelayFBD
{
    public abstract partial class Element : ISearchableElement
    {
        [NonSerialized]
        private IElementMouseActionService _mouseActionService;

        /// <summary>
        /// Признак, что вид блока при моделировании закреплён и не меняется от его значения.
        /// </summary>
        [NonSerialized]
        private bool _isStateFrozen;

        /// <summary>
        /// Обработчик мыши над блоком в текущем режиме редактора.
        /// </summary>
        public IElementMouseActionService MouseActionService
        {
            get => _mouseActionService;
            set => _mouseActionService = value;
        }

        /// <summary>
        /// Размер рамки блока: по ширине обозначения, не меньше 10 мм, высота 5 мм.
        /// </summary>
        public virtual NSizeF DesiredSize
        {
            get
            {
                float width = Math.Max(ElementBaseDirector.GetMaxWidth(new[] { title ?? string.Empty }), 10f);
                width += (5 - width % 5) % 5;
                return new NSizeF(width, 5f);
            }
        }

        /// <summary>
        /// Нажатие мыши над блоком; двойной щелчок открывает редактор блока, когда кнопку отпустят.
        /// </summary>
        public override void OnMouseDown(NMouseEventArgs e)
        {
            base.OnMouseDown(e);
            _mouseActionService?.HandleMouseDown(e);
            if (e.Clicks == 2)
                e.View.MouseUp += OnDoubleClickMouseUp;
        }

        /// <summary>
        /// Отпускание кнопки двойного щелчка открывает редактор блока: окно, открытое при нажатой
        /// кнопке, забрало бы её отпускание у вида.
        /// </summary>
        private void OnDoubleClickMouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            var view = (NView)sender;
            view.MouseUp -= OnDoubleClickMouseUp;
            _mouseActionService?.HandleDoubleClick(this, view);
        }

        /// <summary>
        /// Выделяет блок во всех видах схемы; append - добавить к выделенному.
        /// </summary>
        public void Select(bool append)
        {
            foreach (var view in ViewsOfDocument)
            {
                if (append)
                    view.Selection.MultiSelect(this);
                else
                    view.Selection.SingleSelect(this);
            }
        }

        /// <summary>
        /// Снимает выделение блока во всех видах схемы; all - снять выделение со всех блоков.
        /// </summary>
        public void Deselect(bool all)
        {
            foreach (var view in ViewsOfDocument)
            {
                if (all)
                    view.Selection.DeselectAll();
                else
                    view.Selection.Deselect(this);
            }
        }

        private System.Collections.Generic.IEnumerable<NView> ViewsOfDocument => Document?.Views ?? Enumerable.Empty<NView>();

        /// <summary>
        /// Перерисовывает виды схемы.
        /// </summary>
        public void SmartRefresh()
        {
            Document?.SmartRefreshAllViews();
        }

        /// <summary>
        /// Переносит блок поверх остальных блоков слоя.
        /// </summary>
        public void BringToFront()
        {
            // Блок не вынимается из слоя и сохраняет действия мыши, которые дал ему вид.
            if (Document != null && ParentNode != null)
                new Nevron.Diagram.Batches.NBatchReorder(Document, new Nevron.Dom.NNodeList(new Nevron.Dom.INNode[] { this })).BringToFront(false);
        }

        /// <summary>
        /// Вид блока вне моделирования.
        /// </summary>
        public virtual void SetDefaultState()
        {
            _isStateFrozen = false;
            ChangeStyleSheet(GetStyleName());
        }

        /// <summary>
        /// Вид блока с ненулевым значением при моделировании.
        /// </summary>
        public void SetTurnOnState()
        {
            if (!_isStateFrozen)
                ChangeStyleSheet(Native.STYLE_RED);
        }

        /// <summary>
        /// Вид блока с нулевым значением при моделировании.
        /// </summary>
        public void SetTurnOffState()
        {
            if (!_isStateFrozen)
                ChangeStyleSheet(GetStyleName());
        }

        /// <summary>
        /// Закрепляет текущий вид блока при моделировании.
        /// </summary>
        public void FreezeState()
        {
            _isStateFrozen = true;
        }

        public void DefreezeState()
        {
            _isStateFrozen = false;
        }

        /// <summary>
        /// Вид блока, о котором есть предупреждение.
        /// </summary>
        public void SetWarningState()
        {
            ChangeStyleSheet(Native.STYLE_QUESTION);
        }

        /// <summary>
        /// Вид блока с ошибкой.
        /// </summary>
        public void SetErrorState()
        {
            ChangeStyleSheet(Native.STYLE_RED);
        }

        /// <summary>
        /// Найденный поиском блок выделяется, как блок с предупреждением, до конца поиска.
        /// </summary>
        public void HandleFound() => SetWarningState();

        public void HandleLost() => SetDefaultState();
    }
}
