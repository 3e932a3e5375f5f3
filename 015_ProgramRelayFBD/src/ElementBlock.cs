using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Nevron.Diagram;
using Nevron.GraphicsCore;
using Jalmenex.ControlLibrary.DrawingElements;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.Factories;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Функциональный блок с обозначением, входами слева и выходами справа. Блоки одного вида
    /// различаются номером, который дописывается к обозначению.
    /// </summary>
    [Serializable]
    public abstract class ElementBlock : Element
    {
        /// <summary>
        /// Шрифт надписей блоков.
        /// </summary>
        public static readonly string FontName = "Arial";

        public static readonly float FontSize = 8f;

        public static NFontStyle FontValue => new NFontStyle(FontName, FontSize);

        /// <summary>
        /// Длина линии вывода блока.
        /// </summary>
        protected const float LINE_LENGTH = 2.5f;

        protected int identificator;

        /// <summary>
        /// Обозначение блока без номера.
        /// </summary>
        protected string title_id;

        protected ElementBlock()
        {
        }

        protected ElementBlock(string title, ElementBaseDirector buildDirector, NPointF pointTopLeft, bool isInvertOutput, FB typeFB)
            : base(title, buildDirector, pointTopLeft, isInvertOutput, typeFB)
        {
        }

        protected ElementBlock(string title, ElementBaseDirector buildDirector, NPointF pointTopLeft)
            : this(title, buildDirector, pointTopLeft, false, default)
        {
        }

        protected ElementBlock(ElementBlockSnapshot snapshot, ElementBaseDirector buildDirector)
            : base(snapshot.ElementSnapshot, buildDirector)
        {
            identificator = snapshot.Identificator;
        }

        /// <summary>
        /// Номер блока среди блоков с тем же обозначением.
        /// </summary>
        public int Identificator => identificator;

        /// <summary>
        /// Обозначение блока без номера.
        /// </summary>
        public string TitleId => title_id ?? title;

        /// <summary>
        /// Имена переменных блока, которые можно записать; пустое имя - переменная, которую записать
        /// нельзя.
        /// </summary>
        public virtual List<string> StoreVariableFbNames => null;

        /// <summary>
        /// Имена переменных блока, которые можно прочитать.
        /// </summary>
        public virtual List<string> LoadVariableFbNames => null;

        /// <summary>
        /// Переменные блока, к которым обращаются блоки чтения и записи; null - таких нет.
        /// </summary>
        public List<string> ListNameVariableFB => LoadVariableFbNames ?? StoreVariableFbNames;

        /// <summary>
        /// Имя вида блока в библиотеке.
        /// </summary>
        public virtual string NameType => GetType().Name;

        internal ElementBlockSnapshot CreateElementBlockSnapshot() => new ElementBlockSnapshot(CreateElementSnapshot(), identificator);

        /// <summary>
        /// Даёт блоку наименьший номер, не занятый блоками с тем же обозначением в схеме, и
        /// показывает его в обозначении.
        /// </summary>
        public virtual void AddIdentificatorToCollection()
        {
            var container = ParentNode as NDiagramElementComposite;
            if (container != null)
            {
                var used = new HashSet<int>(container.Nodes.OfType<ElementBlock>()
                    .Where(item => item != this && item.TitleId == TitleId)
                    .Select(item => item.identificator));
                if (identificator <= 0 || used.Contains(identificator))
                {
                    identificator = Enumerable.Range(1, used.Count + 1).First(number => !used.Contains(number));
                }
            }
            UpdateIdentificatorText();
        }

        /// <summary>
        /// Даёт блоку номер и показывает его в обозначении.
        /// </summary>
        internal void Renumber(int identificator)
        {
            this.identificator = identificator;
            UpdateIdentificatorText();
        }

        /// <summary>
        /// Вставленный в документ блок получает номер.
        /// </summary>
        public override async Task OnInsertedElement(IInitializeElementService initializeElementService)
        {
            await base.OnInsertedElement(initializeElementService);
            AddIdentificatorToCollection();
        }

        /// <summary>
        /// Растягивает рамку и надписи блока до нового размера; левый верхний угол остаётся на месте.
        /// </summary>
        internal virtual void Resize(float width, float height)
        {
            var old = Bounds;
            if (old.Width <= 0 || old.Height <= 0)
                return;
            float scaleX = width / old.Width;
            float scaleY = height / old.Height;
            foreach (var primitive in Primitives.Nodes.OfType<NModel>())
            {
                var b = primitive.Bounds;
                primitive.Bounds = new NRectangleF(old.X + (b.X - old.X) * scaleX, old.Y + (b.Y - old.Y) * scaleY,
                    b.Width * scaleX, b.Height * scaleY);
            }
            foreach (var port in PortConnections)
                port.UpdateLocation();
        }

        protected override void OnTitleChanged()
        {
            base.OnTitleChanged();
            UpdateIdentificatorText();
        }

        /// <summary>
        /// Размер рамки блока.
        /// </summary>
        protected NSizeF GetMainPrimitiveWidth()
        {
            var frame = Primitives.Nodes.OfType<NRectanglePath>().FirstOrDefault();
            return frame == null ? new NSizeF(0, 0) : new NSizeF(frame.Bounds.Width, frame.Bounds.Height);
        }

        /// <summary>
        /// Кладёт в снимок обозначение и номер блока.
        /// </summary>
        protected internal virtual void SaveElementState(StateMemento memento)
        {
            memento.Values.Push(title);
            memento.Values.Push(identificator);
        }

        /// <summary>
        /// Восстанавливает из снимка номер и обозначение блока, положенные <see cref="SaveElementState"/>.
        /// </summary>
        protected internal virtual void LoadElementState(StateMemento memento)
        {
            identificator = (int)memento.Values.Pop();
            title = (string)memento.Values.Pop();
            UpdateIdentificatorText();
        }

        private void UpdateIdentificatorText()
        {
            if (Primitives.GetChildByName(ElementBuilder.TitlePrimitiveName) is NTextPrimitive primitive)
            {
                primitive.Text = identificator > 0 ? title + identificator : title;
            }
        }

        /// <summary>
        /// Обозначение блока с его номером, как его показывает схема.
        /// </summary>
        public override string ToString() => identificator > 0 ? title + identificator : title;
    }
}
