using System;

namespace ProgramRelayFBD
{
    public abstract partial class Element
    {
        /// <summary>
        /// Свойства блока, которые показывает окно свойств.
        /// </summary>
        [Serializable]
        public class PropertyElement : PropertyBase
        {
            protected readonly Element element;

            public PropertyElement(Element element)
            {
                this.element = element;
            }
        }
    }
}
