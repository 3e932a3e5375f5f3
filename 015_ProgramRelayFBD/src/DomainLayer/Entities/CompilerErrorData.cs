/*
 * Holds one compiler diagnostic as a fixed message and severity, plus an icon and a set of diagram
 * nodes that can each be assigned once after construction. BackColor turns the severity into a
 * highlight colour. Equality compares the message, the severity and the node sequence. Empty is a
 * shared instance with a null message and Normal severity.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Nevron.Dom;

namespace ProgramRelayFBD.DomainLayer.Entities
{
    public sealed class CompilerErrorData
    {
        #region Static Fields

        /// <summary>
        /// Because the message is null, ToString on this instance returns null.
        /// </summary>
        private static readonly CompilerErrorData _empty = new CompilerErrorData(null, ProgramErrorSeverityStatus.Normal);

        #endregion

        #region Fields

        private readonly string _message;
        private readonly ProgramErrorSeverityStatus _status;
        private ICollection<INNode> _nodes;
        private Icon _icon;

        #endregion

        #region Properties

        #region Static Properties

        public static CompilerErrorData Empty => _empty;

        #endregion

        public Icon Icon
        {
            get => _icon;
            set
            {
                // Write-once rule: a second assignment throws InvalidOperationException and null
                // throws ArgumentNullException, so once the icon is set it never changes.
                if (_icon != null)
                {
                    throw new InvalidOperationException();
                }

                _icon = value ?? throw new ArgumentNullException(nameof(value));
            }
        }

        public Color BackColor
        {
            get
            {
                // Information has no case of its own and falls through to default, so it gets no
                // colour, the same as Normal.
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

        public string Message => _message;

        public ICollection<INNode> Nodes
        {
            // When no nodes are set, each get returns a new zero-length array, so callers never
            // see null. The array is not stored, so it does not set the property.
            get => _nodes ?? new INNode[0];
            set
            {
                if (_nodes != null)
                {
                    throw new InvalidOperationException();
                }

                _nodes = value ?? throw new ArgumentNullException(nameof(value));
            }
        }

        public ProgramErrorSeverityStatus Status => _status;

        #endregion

        #region Constructors

        public CompilerErrorData(string message, ProgramErrorSeverityStatus status)
        {
            _message = message;
            _status = status;
        }

        #endregion

        #region Methods

        #region Functional Methods

        public override string ToString()
        {
            return _message;
        }

        #region Equals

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

            return obj is CompilerErrorData && Equals((CompilerErrorData) obj);
        }

        /// <summary>
        /// Nodes match only when both sides are unset, or both are set and hold equal nodes in the
        /// same order; one set and one unset never match. Example: {n1, n2} does not equal {n2,
        /// n1}. Messages are compared with the current culture.
        /// </summary>
        private bool Equals(CompilerErrorData other)
        {
            return (other._nodes == null || _nodes != null) && (other._nodes != null || _nodes == null) &&
                   string.Equals(_message, other._message, StringComparison.CurrentCulture) &&
                   (_nodes == null || other._nodes == null || Enumerable.SequenceEqual(_nodes, other._nodes)) &&
                   _status == other._status;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Only the node count enters the hash, so objects that compare equal, having the
                // same sequence, always hash alike.
                return ((_message != null ? _message.GetHashCode() : 0) * 397) ^
                       (_nodes != null ? _nodes.Count : 0);
            }
        }

        #endregion

        #endregion

        #endregion
    }
}
