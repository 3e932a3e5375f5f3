/*
 * Pairs a variable identifier with a target identifier, a target path and a binding direction, all
 * fixed once by a constructor.
 */
using System;

namespace VisualizationContext.Messages
{
    public sealed class VariableBinding
    {
        public Guid VariableUniqueId { get; }
        public Guid TargetUniqueId { get; }
        public TargetPath TargetPath { get; }
        public VariableBindingDirection BindingDirection { get; }

        /// <summary>
        /// Chains to the four-argument constructor, so a binding made without a direction gets
        /// Input.
        /// </summary>
        public VariableBinding(Guid variableUniqueId, Guid targetUniqueId, TargetPath targetPath)
            : this(variableUniqueId, targetUniqueId, targetPath, VariableBindingDirection.Input)
        {
        }

        public VariableBinding(Guid variableUniqueId, Guid targetUniqueId, TargetPath targetPath, VariableBindingDirection bindingDirection)
        {
            this.VariableUniqueId = variableUniqueId;
            this.TargetUniqueId = targetUniqueId;
            this.TargetPath = targetPath;
            this.BindingDirection = bindingDirection;
        }
    }
}
