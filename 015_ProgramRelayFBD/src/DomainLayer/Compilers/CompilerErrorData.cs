using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Nevron.Dom;
using ProgramRelayFBD.DomainLayer.Commands;

namespace ProgramRelayFBD.DomainLayer.Compilers
{
    /// <summary>
    /// Класс, содержащий базовую информацию об ошибках конкретного шаблона возникшей при компиляции логического контейнера программы
    /// </summary>
    public sealed class CompilerErrorData
    {
        /// <summary> 
        /// ссылка на узлы используемые для показа ошибки при компиляции
        /// </summary>
        private IReadOnlyList<INNode> _nodes;

        /// <summary> 
        /// ссылка на иконку связанную с ошибкой при компиляции
        /// </summary>
        private    System.Drawing.Image _image;

        /// <summary> 
        /// Сообщение об ошибке
        /// </summary>
        private readonly string _message;

        /// <summary> 
        /// Статус сообщения об ошибке
        /// </summary>
        private readonly ProgramErrorSeverityStatus _status;

        /// <summary>
        /// The key is each command's hash code; GetHyperLinkCommand later parses the link URL as
        /// that integer.
        /// </summary>
        private readonly Dictionary<int, HyperLinkCommand> _hyperLinkCommands;

        /// <summary>
        /// ссылка на иконку связанную с ошибкой при компиляции
        /// </summary>
        public Image Image
        {
            get => _image;
            // Set-once: a second assignment throws InvalidOperationException, and null is
            // rejected.
            set
            {
                if (_image != null)
                {
                    throw new InvalidOperationException();
                }

                _image = value ?? throw new ArgumentNullException(nameof(value));
            }
        }

        public Color BackColor
        {
            get
            {
                switch (_status)
                {
                    case ProgramErrorSeverityStatus.Normal:
                        return Color.Empty;
                    case ProgramErrorSeverityStatus.Error:
                        return Color.LightCoral;
                    case ProgramErrorSeverityStatus.Warning:
                        return Color.Khaki;
                    default:
                        return Color.Empty;
                }
            }
        }

        /// <summary> 
        /// Сообщение об ошибке
        /// </summary>
        public string Message => _message;

        /// <summary> 
        /// ссылка на узлы используемые для показа ошибки при компиляции
        /// </summary>
        public IReadOnlyList<INNode> Nodes
        {
            // The getter never returns null; an unset list reads as empty.
            get => _nodes ?? Array.Empty<INNode>();
            // Set-once: a second assignment throws InvalidOperationException, and null is
            // rejected, so the list cannot be cleared once set.
            set
            {
                if (_nodes != null)
                {
                    throw new InvalidOperationException();
                }

                _nodes = value ?? throw new ArgumentNullException(nameof(value));
            }
        }

        /// <summary> 
        /// Статус сообщения об ошибке
        /// </summary>
        public ProgramErrorSeverityStatus Status => _status;

        /// <summary>
        /// </summary>
        /// <param name="message">Сообщение об ошибке</param>
        /// <param name="status">Статус сообщения об ошибке</param>
        /// <param name="hyperLinkCommands">гиперссылки связанные с ошибкой</param>
        public CompilerErrorData(string message, ProgramErrorSeverityStatus status, IEnumerable<HyperLinkCommand> hyperLinkCommands)
            : this(message, status)
        {
            _message = message;
            _status = status;

            // Two commands with the same hash code make Dictionary.Add throw ArgumentException.
            foreach (var command in hyperLinkCommands)
            {
                _hyperLinkCommands.Add(command.GetHashCode(), command);
            }
        }

        /// <summary>
        /// </summary>
        /// <param name="message">Сообщение об ошибке</param>
        /// <param name="status">Статус сообщения об ошибке</param>
        public CompilerErrorData(string message, ProgramErrorSeverityStatus status)
        {
            _message = message;
            _status = status;
            _hyperLinkCommands = new Dictionary<int, HyperLinkCommand>();
        }

        internal HyperLinkCommand GetHyperLinkCommand(string url)
        {
            // int.Parse throws when the URL is not a number; a number with no matching command
            // returns null.
            if (!_hyperLinkCommands.TryGetValue(int.Parse(url), out var hyperLinkCommand))
            {
                return null;
            }

            return hyperLinkCommand;
        }

        #region override methods

        /// <summary> 
        /// Convert to string.
        /// </summary>
        /// <returns> The System.String that represent this instance. </returns>
        public override string ToString()
        {


            return _message;
        }


        /// <summary> 
        /// Determines whether the specified System.Object is equal to the current System.Object.
        /// </summary>
        /// <param name="obj"> The System.Object to compare with the current System.Object. </param>
        /// <returns> true if the specified System.Object is equal to the current System.Object; otherwise, false. </returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            var errorTemplate = obj as CompilerErrorData;

            return errorTemplate != null && Equals(errorTemplate);
        }

        private bool Equals(CompilerErrorData other)
        {
            // Equal only when both node lists are set or both are unset.
            if (other._nodes == null && _nodes != null)
            {
                return false;
            }

            if (other._nodes != null && _nodes == null)
            {
                return false;
            }

            // The message uses a culture-aware comparison and the nodes are compared in order; the
            // image and hyperlinks are ignored.
            return (string.Equals(_message, other._message, StringComparison.CurrentCulture))
                && ((_nodes == null) || (other._nodes == null) || _nodes.SequenceEqual(other._nodes))
                && (_status == other._status);
        }

        /// <summary> 
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns> A hash code for this instance. </returns>
        public override int GetHashCode()
        {
            // The hash uses the message as Equals compares it and the node list by content, in order.
            return unchecked(((_message != null ? StringComparer.CurrentCulture.GetHashCode(_message) : 0) * 397)
                ^ (_nodes != null ? _nodes.Aggregate(17, (h, n) => unchecked(h * 31 + (n != null ? n.GetHashCode() : 0))) : 0));
        }

        #endregion

        /// <summary>
        /// A shared instance with no message and Normal status; setting its nodes or image once
        /// changes it for every user.
        /// </summary>
        public static CompilerErrorData Empty { get; } =
            new CompilerErrorData(null, ProgramErrorSeverityStatus.Normal)
            {
                _nodes = null,
                _image = null
            };
    }
}
