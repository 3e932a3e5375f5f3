/*
 * An exception for schema compilation errors. It carries the schema nodes where the error was
 * found, an error class and hyperlink commands, and it builds a CompilerErrorData from them. Every
 * shorter constructor chains to the full one. The full constructor turns missing nodes and
 * commands into empty ones and drops null nodes, so Nodes and the commands are never null.
 * CreateErrorData maps the class to a severity: Information and Warning keep their level, and any
 * other class, None included, becomes Error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nevron.Dom;
using ProgramRelayFBD.DomainLayer.Commands;
using ProgramRelayFBD.DomainLayer.Compilers;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Ошибка компиляции схемы: сообщение, элементы схемы, в которых она найдена, класс ошибки и
    /// команды гиперссылок сообщения.
    /// </summary>
    public class CompilerException : Exception
    {
        private readonly HyperLinkCommand[] _hyperLinkCommands;

        /// <summary>
        /// This chains with an empty message and, through the next constructor, with no nodes and
        /// ClassError.None.
        /// </summary>
        public CompilerException()
            : this(string.Empty)
        {
        }

        public CompilerException(string message)
            : this(message, Array.Empty<INNode>(), Jalmenex.Compiling.ClassError.None)
        {
        }

        public CompilerException(string message, Jalmenex.Compiling.ClassError errorClass)
            : this(message, Array.Empty<INNode>(), errorClass)
        {
        }

        public CompilerException(string message, params INNode[] nodes)
            : this(message, nodes, Jalmenex.Compiling.ClassError.None)
        {
        }

        public CompilerException(string message, IEnumerable<INNode> nodes)
            : this(message, nodes, Jalmenex.Compiling.ClassError.None)
        {
        }

        public CompilerException(string message, IEnumerable<INNode> nodes, Jalmenex.Compiling.ClassError errorClass,
            params HyperLinkCommand[] hyperLinkCommands)
            : base(message)
        {
            // The nodes are filtered and copied into a list, so later changes to the passed
            // sequence do not reach Nodes. For example, {a, null, b} gives Nodes {a, b}.
            Nodes = (nodes ?? Enumerable.Empty<INNode>()).Where(node => node != null).ToList();
            ErrorClass = errorClass;
            // A params array passed explicitly as null becomes an empty array.
            _hyperLinkCommands = hyperLinkCommands ?? Array.Empty<HyperLinkCommand>();
        }

        /// <summary>
        /// Элементы схемы, в которых найдена ошибка.
        /// </summary>
        public IReadOnlyList<INNode> Nodes { get; }

        /// <summary>
        /// Класс ошибки.
        /// </summary>
        public Jalmenex.Compiling.ClassError ErrorClass { get; }

        /// <summary>
        /// Сообщение для строки состояния.
        /// </summary>
        public CompilerErrorData CreateErrorData()
        {
            return new CompilerErrorData(Message, GetSeverityStatus(ErrorClass), _hyperLinkCommands)
            {
                Nodes = Nodes
            };
        }

        private static ProgramErrorSeverityStatus GetSeverityStatus(Jalmenex.Compiling.ClassError errorClass)
        {
            switch (errorClass)
            {
                case Jalmenex.Compiling.ClassError.Information:
                    return ProgramErrorSeverityStatus.Information;
                case Jalmenex.Compiling.ClassError.Warning:
                    return ProgramErrorSeverityStatus.Warning;
                default:
                    return ProgramErrorSeverityStatus.Error;
            }
        }
    }
}
