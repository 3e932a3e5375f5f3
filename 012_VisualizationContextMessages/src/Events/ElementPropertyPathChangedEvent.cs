using System;
using CommandProcessor;

namespace VisualizationContext.Messages.Events
{
    /// <summary>
    /// A bound element was renamed or moved, so the path to its property changed.
    /// </summary>
    public sealed class ElementPropertyPathChangedEvent : Event
    {
        private readonly TargetPath _targetPath;

        public Guid TargetUniqueId { get; }

        public ElementPropertyPathChangedEvent(Guid targetUniqueId, TargetPath targetPath)
        {
            TargetUniqueId = targetUniqueId;
            _targetPath = targetPath ?? throw new ArgumentNullException(nameof(targetPath));
        }

        public string GetTargetPath(string separator) => _targetPath.GetPath(separator);
    }
}
