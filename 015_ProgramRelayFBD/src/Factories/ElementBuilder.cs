using System;

namespace ProgramRelayFBD.Factories
{
    /// <summary>
    /// Строит примитивы блоков: рамки, линии, надписи и выводы.
    /// </summary>
    [Serializable]
    public sealed class ElementBuilder
    {
        public static readonly ElementBuilder Instance = new ElementBuilder();

        private ElementBuilder()
        {
        }
    }
}
