using System;

namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// An element of the library that only some devices run.
    /// </summary>
    [Serializable]
    public class ItemElements
    {
        public FB TypeFB { get; set; }

        public string Title { get; set; }

        /// <summary>
        /// Class of the element, in the namespace of the elements of the program.
        /// </summary>
        public string NameType { get; set; }

        /// <summary>
        /// Group of the library in which the element shows.
        /// </summary>
        public string NameGroup { get; set; }

        /// <summary>
        /// Kind of the document in whose library the element shows.
        /// </summary>
        public TypeDocument TypeDocument { get; set; }
    }
}
