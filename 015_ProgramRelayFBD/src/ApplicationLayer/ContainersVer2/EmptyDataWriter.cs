/*
 * Singleton IDataWriter whose methods do nothing: written bytes are discarded and seek positions
 * ignored.
 */
using Jalmenex.General.Interfaces;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
	public sealed class EmptyDataWriter : IDataWriter
	{
		public static IDataWriter Instance { get; } = new EmptyDataWriter();

		private EmptyDataWriter()	{}

		public void SeekPositionFromBegin(int position)	{}

		public void Write(byte[] data)	{}
	}
}
