using System;
using Nevron.Diagram;
using Nevron.GraphicsCore;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Блок схемы FBD: фигура, примитивы и порты которой строит её построитель, с обозначением,
    /// свойствами для окна свойств и кодом, который блок добавляет в программу.
    /// </summary>
    [Serializable]
    public abstract partial class Element : NShape, IElement, ILibraryElement
    {
        protected string title;
        protected string descriptor;
        protected string groupName;
        protected PropertyElement property;
        protected FB typeFB;

        protected Element()
        {
        }

        public string Title => title;

        public string GroupName => groupName;

        public string Descriptor
        {
            get => descriptor;
            set => descriptor = value;
        }

        public FB TypeFB
        {
            get => typeFB;
            set => typeFB = value;
        }

        public virtual void InitializeElement()
        {
        }
    }
}
