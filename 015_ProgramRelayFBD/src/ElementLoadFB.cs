using System;
using System.ComponentModel;
using System.Linq;
using Nevron.GraphicsCore;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.Factories;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Загрузка значения в функциональный блок.
    /// </summary>
    [Serializable]
    public abstract class ElementLoadFB : Element
    {
        protected ElementLoadFB()
        {
        }

        protected ElementLoadFB(string title, ElementBaseDirector buildDirector, FB typeFB)
            : base(title, buildDirector, new NPointF(0f, 0f), false, typeFB)
        {
        }

        /// <summary>
        /// Восстанавливает блок из снимка с номером переменной функционального блока; связь с
        /// функциональным блоком восстанавливает загрузка документа.
        /// </summary>
        protected ElementLoadFB(ElementLoadFbSnapshot snapshot, ElementBaseDirector buildDirector)
            : base(snapshot.ElementSnapshot, buildDirector)
        {
            property = new PropertyElementLoadFB(this, snapshot.ElementSnapshot) { IndexVariable = snapshot.FbVariableIndex };
        }

        /// <summary>
        /// Свойства блока: функциональный блок, с которым он связан, и номер переменной этого блока.
        /// </summary>
        [Serializable]
        public class PropertyElementLoadFB : PropertyElement
        {
            private int _indexVariable = -1;

            public PropertyElementLoadFB(Element element) : base(element)
            {
            }

            public PropertyElementLoadFB(Element element, ElementSnapshot snapshot) : base(element, snapshot)
            {
            }

            /// <summary>
            /// Функциональный блок, с которым связан блок; связь та же, что у связанных блоков.
            /// </summary>
            [Browsable(false)]
            public Element ReferenceToElement
            {
                get => element?.GetLinkedElements().FirstOrDefault();
                set
                {
                    element.UnlinkFromAllElements();
                    if (value != null)
                        element.LinkWithElement(value);
                }
            }

            /// <summary>
            /// Номер переменной функционального блока; -1 - переменная не выбрана.
            /// </summary>
            [Browsable(false)]
            public int IndexVariable
            {
                get => _indexVariable;
                set
                {
                    _indexVariable = value;
                    OnPropertyChanged(nameof(IndexVariable));
                }
            }
        }
    }
}
