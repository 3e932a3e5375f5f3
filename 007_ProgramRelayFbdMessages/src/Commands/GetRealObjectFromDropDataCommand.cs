using CommandProcessor;

namespace ProgramRelayFbd.Messages.Commands
{
	/// <summary>
	/// Получить физический объект, переносимый при DragDrop-е.
	/// </summary>
	public sealed class GetRealObjectFromDropDataCommand : Command
	{
		/// <summary>
		/// The dragged data is passed through untyped.
		/// </summary>
		public object Data { get; }

		public GetRealObjectFromDropDataCommand(object data)
		{
			Data = data;
		}
	}
}
