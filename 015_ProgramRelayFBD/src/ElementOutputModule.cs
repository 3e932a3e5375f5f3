using System;
using Nevron.Diagram;
using Nevron.Dom;
using Nevron.GraphicsCore;
using System.Drawing;
using Jalmenex.ProgrammableRelay;


namespace ProgramRelayFBD
{
    /// <summary>
    /// Элемент, представляющий выход модуля
    /// </summary>
    [Serializable]
    public class ElementOutputModule : ElementOutput
    {
        /// <summary>
        /// Тип входа соединителя
        /// </summary>
        private VariableType inputType;

        #region .ctor

        /// <summary>
        /// .ctor
        /// </summary>
        public ElementOutputModule() { }

        /// <summary>
        /// .ctor
        /// </summary>
        /// <param name="title">Имя элемента</param>
        /// <param name="indexOutput">Индекс выхода</param>
        /// <param name="pointTopLeft">Положение на экране (левый верхний угол</param>
        /// <param name="size">Размер элемента</param>
        /// <param name="sizeFontTitle">Размер шрифта заголовка</param>
        protected ElementOutputModule(string title, int indexOutput, NPointF pointTopLeft, NSizeF size, int sizeFontTitle,VariableType inputType)
            : base(title, indexOutput, pointTopLeft, size)
        {
            // sizeFontTitle is inherited; it must be set before CreateElement builds the title
            // font.
            this.sizeFontTitle = sizeFontTitle;
            this.inputType = inputType;
        }
        /// <summary>
        /// Создать экземпляр класса
        /// </summary>
        /// <param name="title">Имя элемента</param>
        /// <param name="indexOutput">Индекс выхода</param>
        /// <param name="pointTopLeft">Положение на экране (левый верхний угол</param>
        /// <param name="size">Размер элемента</param>
        /// <param name="sizeFontTitle">Размер шрифта заголовка</param>
        public static ElementOutputModule Create(string title, int indexOutput, NPointF pointTopLeft, NSizeF size, int sizeFontTitle,VariableType inputType)
        {
            // DefaultValue and Property are set after construction, so the protected constructor
            // alone leaves them unset.
            ElementOutputModule newObj = new ElementOutputModule(title, indexOutput, pointTopLeft, size, sizeFontTitle,inputType);
            newObj.DefaultValue = 0;
            newObj.Property = new PropertyElement(newObj);
            return newObj;
        }

        #endregion

        /// <summary>
        /// Создать  элемент
        /// </summary>
        internal override void CreateElement()
        {
            // Primitive order matters: the rectangle is added before the text so the title draws
            // on top.
            NRectanglePath rectangle = new NRectanglePath(pointTopLeft, sizeElement);
            rectangle.StyleSheetName = "QUESTION";
            Primitives.AddChild(rectangle);
            CreateShapeElements(ShapeElementsMask.Labels);
            // A module output has exactly one input connector, typed by inputType.
            CreateInputs(1, new VariableType[] { inputType });
            NTextPrimitive text = new NTextPrimitive(Title, new NRectangleF(pointTopLeft.X, pointTopLeft.Y, sizeElement.Width, sizeElement.Height));
            text.Style = new NStyle();
            text.Style.TextStyle = new NTextStyle(new Font("Arial", sizeFontTitle), Color.Black);
            Primitives.AddChild(text);
            // Bounds are recomputed only after all primitives exist, otherwise the model bounds
            // miss the title.
            UpdateModelBounds();
            // Same fixed protection mask as ElementInputModule.
            Protection = new NAbilities((AbilitiesMask)2099240);
        }
    }
}
