using System.Collections.Generic;
using Jalmenex.Compiling;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.Entities.Elements
{
   /// <summary>
   /// Сортировка входов/выходов элемента происходит следующим образом:
   /// <see cref="PortType.Input"/>, <see cref="PortType.Output"/>, <see cref="PortType.DebugData"/>.
   /// Входы и выходы одного типа сортируются по возрастанию порядка <see cref="PortConnection.Location"/>.
   /// </summary>
   /// <remarks>Описание принципа нумерации входов/выходов в руководстве пользователя логического программируемого контроллера ПР210.</remarks>
   /// <seealso cref="Jalmenex.Compiling.OnlineDebugging.IReadingValueManager{T}.Get(Jalmenex.Compiling.OnlineDebugging.BaseSimulationElement)"/>
   public sealed class PortComparerByLocation : IComparer<PortConnection>
   {
      /// <summary>
      /// Port order is by port type first, then by the vertical position of the port.
      /// </summary>
      public static IComparer<PortConnection> Instance { get; } = new PortComparerByLocation();

      private PortComparerByLocation() { }

      #region IComparer<PortConnection> Members

      public int Compare(PortConnection x, PortConnection y)
      {
         var typeOrder = x.TypePort.CompareTo(y.TypePort);
         // Only Location.Y is compared. Ports of the same type at the same height compare equal,
         // and their order is left to the sort that uses this comparer.
         return typeOrder == 0 ? x.Location.Y.CompareTo(y.Location.Y) : typeOrder;
      }

      #endregion
   }
}
