using ProgramRelayFBD.DomainLayer.Project;
using Jalmenex.ExternalInterfaces.Interfaces;
using System;
using ProgramRelayFBD.Behaviors;

namespace ProgramRelayFBD.ApplicationLayer.ProjectSerialization
{
	/// <summary>
	/// Immutable request to save a project; changing the project produces a new command.
	/// </summary>
	public class SaveProjectCommand
	{

        public bool SaveAs { get;  }
		public OpenedOrCreatedProject Project { get; }
        public IMessageStreamOut MessageStreamOut { get; }
        public ISerializationPresenter SerializationPresenter { get; }
        public StorageFormat Format { get; }

		private SaveProjectCommand(bool saveAs, OpenedOrCreatedProject project, IMessageStreamOut messageStreamOut, 
            ISerializationPresenter serializationPresenter, StorageFormat format)
        {
            this.SaveAs = saveAs;
			Project = project ?? throw new ArgumentNullException(nameof(project));
            MessageStreamOut = messageStreamOut ?? throw new ArgumentNullException(nameof(messageStreamOut));
            // The presenter alone may be null; project and message stream are required.
            SerializationPresenter = serializationPresenter;
            Format = format;
        }


        /// <summary>
        /// Создались ли сервисы в адаптере IMenuController для сохранения нового проекта
        /// в заранее выбранном пользователем формате или же этот формат еще не известен,
        /// поскольку проект еще только создается и пользователь не определился, какой
        /// формат он хочет использовать.
        /// </summary>
        internal static SaveProjectCommand AsNewProject(OpenedOrCreatedProject project, IMessageStreamOut messageStreamOut,
            ISerializationPresenter serializationPresenter)
        {
            // Always a Save As with no format chosen yet, because a new project's storage format
            // is not known.
            return new SaveProjectCommand(true, project, messageStreamOut, serializationPresenter, StorageFormat.None);
        }

        /// <summary>
        /// Создались ли сервисы в адаптере IMenuController для сохранения проекта
        /// в выбранном пользователем формате.
        /// </summary>
        internal static SaveProjectCommand FromFormat(StorageFormat format, OpenedOrCreatedProject project, 
            IMessageStreamOut messageStreamOut, ISerializationPresenter serializationPresenter)
        {
            // A plain save into the given format, never Save As.
            return new SaveProjectCommand(false, project, messageStreamOut, serializationPresenter, format);
        }
        
		public SaveProjectCommand ChangeProject(OpenedOrCreatedProject project, StorageFormat format)
        {
            // Keeps the Save As flag, message stream and presenter, replacing only the project and
            // format.
            return new SaveProjectCommand(SaveAs, project, MessageStreamOut, SerializationPresenter, format);
        }
    }
}
