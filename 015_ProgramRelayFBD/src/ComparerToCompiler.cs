/*
 * Sorts IOrderSorting objects by group and then by order number through one shared comparer
 * instance, and places objects without the interface after all those that have it.
 */
using System.Collections.Generic;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Класс для сравннения объекта, поддерживающего интерфейс IOrderSorting
    /// </summary>
    class OrderComparer : System.Collections.IComparer
    {
        static OrderComparer current = new OrderComparer();

        /// <summary>
        /// Private, so Current is the only instance.
        /// </summary>
        private OrderComparer()
        {
        }

        /// <summary>
        /// Экземпляр класса
        /// </summary>
        public static OrderComparer Current
        {
            get { return current; }
        }
        #region IComparer Members

        public int Compare(object x, object y)
        {
            IOrderSorting ordX = x as IOrderSorting;
            IOrderSorting ordY = y as IOrderSorting;
            if (ordX == null && ordY!=null)
                return 1;
            if (ordX != null && ordY == null)
                return -1;  
            if (ordX == null &&  ordY == null)
                return 0;
            // Group difference wins and order only breaks ties: with equal groups and orders 3 and
            // 7 the result is -4, and callers use only its sign.
            int diffGroup = (int)ordX.OrderGroup - (int)ordY.OrderGroup;
            if (diffGroup != 0)
                return diffGroup;
            return ordX.Order - ordY.Order;
        }
        #endregion
    }
}
