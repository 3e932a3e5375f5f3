using System;
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Commands
{
    /// <summary>
    /// Команда отображения редактора экрана.
    /// </summary>
    public sealed class ShowScreenEditorCommand : Command
	{
        /// <summary>
        /// Редактор графического экрана.
        /// </summary>
        public object Editor { get; }
        /// <summary>
        /// Значение масштаба.
        /// </summary>
        public float ScaleValue { get; }
        /// <summary>
        /// Идентификатор документа.
        /// </summary>
        public Guid DocumentUniqueId { get; }
        /// <summary>
        /// Идентификатор узла дерева.
        /// </summary>
        public Guid TreeNodeUniqueId { get; }

        /// <summary>
        /// The editor is passed untyped, so the receiver must know its real type; the scale value
        /// is not checked.
        /// </summary>
        public ShowScreenEditorCommand(object editor, Guid documentUniqueId, Guid treeNodeUniqueId, float scaleValue)
		{
			Editor = editor;
			DocumentUniqueId = documentUniqueId;
			TreeNodeUniqueId = treeNodeUniqueId;
			ScaleValue = scaleValue;
		}
	}
}
