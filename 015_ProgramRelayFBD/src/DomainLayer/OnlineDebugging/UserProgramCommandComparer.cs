/*
 * Equality comparer that treats two nulls as equal and one null as unequal. Otherwise it defers to
 * the command's own Equals and GetHashCode.
 */
using System;
using System.Collections.Generic;
using Jalmenex.Compiling.OnlineDebugging;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging
{
   public sealed class UserProgramCommandComparer : IEqualityComparer<IUserProgramCommand>
   {
      public static IEqualityComparer<IUserProgramCommand> Instance { get; } = new UserProgramCommandComparer();

      private UserProgramCommandComparer() { }

      public bool Equals(IUserProgramCommand x, IUserProgramCommand y)
      {
         if (x == null && y == null)
            return true;
         if (x == null || y == null)
            return false;

         return x.Equals(y);
      }

      public int GetHashCode(IUserProgramCommand obj)
      {
         return obj.GetHashCode();
      }
   }
}
