namespace Jalmenex.General.Interfaces
{
    /// <summary>
    /// Writes data from a position that can be moved.
    /// </summary>
    public interface IDataWriter
    {
        void SeekPositionFromBegin(int position);

        void Write(byte[] data);
    }
}
