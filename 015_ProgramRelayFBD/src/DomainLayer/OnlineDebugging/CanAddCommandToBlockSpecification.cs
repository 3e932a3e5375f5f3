/*
 * Tracks how many bytes remain in a buffer of fixed size and accepts commands while their packed
 * bytes still fit; Reset restores the full size for the next block.
 */
using System.Linq;
using Jalmenex.Compiling.OnlineDebugging;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging
{
   public sealed class CanAddCommandToBlockSpecification
   {
      private int _remainingBufferSize;
      private readonly int _maxBufferSize;

      public CanAddCommandToBlockSpecification(int maxBufferSize)
      {
         _maxBufferSize = maxBufferSize;
         _remainingBufferSize = maxBufferSize;
      }

      public void Reset()
      {
         _remainingBufferSize = _maxBufferSize;
      }

      public bool IsSatisfied(IUserProgramCommand command)
      {
         var tail = command.Pack().ToList();
         // A command that fits exactly is accepted: with 10 bytes left and 10 packed bytes the
         // remainder becomes 0. A rejected command leaves the remainder unchanged.
         if (_remainingBufferSize - tail.Count < 0)
            return false;

         _remainingBufferSize -= tail.Count;
         return true;
      }
   }
}
