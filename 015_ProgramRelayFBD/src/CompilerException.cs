using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.Compiling;
using Nevron.Dom;
using ProgramRelayFBD.DomainLayer.Commands;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Ошибка компиляции схемы: сообщение, элементы схемы, в которых она найдена, класс ошибки и
    /// команды гиперссылок сообщения.
    /// </summary>
    public class CompilerException : Exception
    {
        private readonly HyperLinkCommand[] _hyperLinkCommands;

        public CompilerException()
            : this(string.Empty)
        {
        }

        public CompilerException(string message)
            : this(message, Array.Empty<INNode>(), ClassError.None)
        {
        }

        public CompilerException(string message, ClassError errorClass)
            : this(message, Array.Empty<INNode>(), errorClass)
        {
        }

        public CompilerException(string message, params INNode[] nodes)
            : this(message, nodes, ClassError.None)
        {
        }

        public CompilerException(string message, IEnumerable<INNode> nodes, ClassError errorClass,
            params HyperLinkCommand[] hyperLinkCommands)
            : base(message)
        {
            Nodes = (nodes ?? Enumerable.Empty<INNode>()).Where(node => node != null).ToList();
            ErrorClass = errorClass;
            _hyperLinkCommands = hyperLinkCommands ?? Array.Empty<HyperLinkCommand>();
        }

        /// <summary>
        /// Элементы схемы, в которых найдена ошибка.
        /// </summary>
        public IReadOnlyList<INNode> Nodes { get; }

        /// <summary>
        /// Класс ошибки.
        /// </summary>
        public ClassError ErrorClass { get; }

        public IReadOnlyList<HyperLinkCommand> HyperLinkCommands => _hyperLinkCommands;
    }
}
