/*
 * Orders diagram elements by their rounded location, top to bottom first and then left to right,
 * as a non-generic IComparer; either argument that is not an Element throws on the cast.
 */
using System;
using System.Collections.Generic;
using Nevron.Dom;
using ProgramRelayFBD;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Класс не используется. На этапе отладки для формирования списка выполнения 
    /// </summary>
    class CompareNodes : System.Collections.IComparer
    {
        #region IComparer Members

        public int Compare(Object a, Object b)
        {
            Element element1 = (Element)a;
            Element element2 = (Element)b;
            System.Drawing.Point p1 = System.Drawing.Point.Round(element1.Location.ToPointF());
            System.Drawing.Point p2 = System.Drawing.Point.Round(element2.Location.ToPointF());
            // Y decides the order and X only breaks ties, so (10,5) sorts before (3,8) because 5 <
            // 8 gives -1.
            int dY = (p1.Y > p2.Y) ? 1 : (p1.Y < p2.Y) ? -1 : 0;
            int dX = (p1.X > p2.X) ? 1 : (p1.X < p2.X) ? -1 : 0; 
            if(dY!=0)
                return dY;
            return dX; 
            
        }

        #endregion
    }
}
