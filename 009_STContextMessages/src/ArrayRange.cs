/*
 * Holds one pair of start and end indices, stored exactly as passed, with no check that start does
 * not exceed end.
 */
namespace STContext.Messages
{
    public class ArrayRange
    {
        public int StartIndex { get; }

        public int EndIndex { get; }

        public ArrayRange(int startIndex, int endIndex)
        {
            this.StartIndex = startIndex;
            this.EndIndex = endIndex;
        }
    }
}
