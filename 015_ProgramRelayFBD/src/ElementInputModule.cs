using System;
using Nevron.Diagram;
using Nevron.Dom;
using Nevron.GraphicsCore;
using System.Drawing;
using Jalmenex.ProgrammableRelay;


namespace ProgramRelayFBD
{
    /// <summary>
    /// Элемент, представляющий вход модуля
    /// </summary>
    [Serializable]
    public class ElementInputModule : ElementInput
    {
        /// <summary>
        /// Тип выхода соединителя
        /// </summary>
        protected VariableType outputType;

        #region .ctor

        /// <summary>
        /// .ctor
        /// </summary>
        public ElementInputModule(){}

        /// <summary>
        /// .ctor
        /// </summary>
        /// <param name="title">Имя элемента</param>
        /// <param name="indexInput">Индекс входа</param>
        /// <param name="pointTopLeft">Положение на экране (левый верхний угол</param>
        /// <param name="size">Размер элемента</param>
        /// <param name="sizeFontTitle">Размер шрифта заголовка</param>
        protected ElementInputModule(string title, int indexInput, NPointF pointTopLeft, NSizeF size, int sizeFontTitle,VariableType outputType)
            : base(title, indexInput, pointTopLeft, size)
        {
            // sizeFontTitle is inherited; it must be set before CreateElement builds the title
            // font.
            this.sizeFontTitle = sizeFontTitle;
            this.outputType = outputType;
        }
        /// <summary>
        /// Создать экземпляр класса
        /// </summary>
        /// <param name="title">Имя элемента</param>
        /// <param name="indexInput">Индекс входа</param>
        /// <param name="pointTopLeft">Положение на экране (левый верхний угол</param>
        /// <param name="size">Размер элемента</param>
        /// <param name="sizeFontTitle">Размер шрифта заголовка</param>
        public static ElementInputModule Create(string title, int indexInput, NPointF pointTopLeft, NSizeF size, int sizeFontTitle, VariableType outputType)
        {
            // DefaultValue and property are set after construction, so the protected constructor
            // alone leaves them unset.
            ElementInputModule newObj = new ElementInputModule(title, indexInput, pointTopLeft, size, sizeFontTitle, outputType);
            newObj.DefaultValue = 0;
            newObj.property = new PropertyElement(newObj);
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
            // A module input has exactly one output connector, typed by outputType.
            CreateOutputs(1, new VariableType[] { outputType });
            NTextPrimitive text = new NTextPrimitive(Title, new NRectangleF(pointTopLeft.X, pointTopLeft.Y, sizeElement.Width, sizeElement.Height));
            text.Style = new NStyle();
            text.Style.TextStyle = new NTextStyle(new Font("Arial", sizeFontTitle), Color.Black);
            Primitives.AddChild(text);
            // Bounds are recomputed only after all primitives exist, otherwise the model bounds
            // miss the title.
            UpdateModelBounds();
            // The protection mask is a fixed numeric combination of AbilitiesMask flags shared
            // with ElementOutputModule.
            Protection = new NAbilities((AbilitiesMask)2099240);
        }
    }
}
