/*
 * Treats two NDrawingDocument objects as equal when their UniqueId values match, handles nulls,
 * and exposes one shared stateless instance for use in hashed collections.
 */
using System.Collections.Generic;
using Nevron.Diagram;

namespace ProgramRelayFBD.Helper
   {
   /// <summary>
   /// Comparer of drawing documents by their unique identifier.
   /// </summary>
   internal sealed class DrawingDocumentComparer:EqualityComparer<NDrawingDocument>
      {
      internal static DrawingDocumentComparer Instance
         {
         get
            {
            return _instance;
            }
         }

      public override bool Equals(NDrawingDocument x,NDrawingDocument y)
         {
         // This also covers both arguments being null, so two nulls count as equal.
         if (ReferenceEquals(x,y))
            {
            return true;
            }

         // Only one side can be null here.
         if ((((object)x == null) || ((object)y == null)))
            {
            return false;
            }

         return x.UniqueId == y.UniqueId;
         }

      public override int GetHashCode(NDrawingDocument obj)
         {
         // Null hashes to 0, which keeps the hash consistent with Equals for null arguments.
         return (object)obj != null ? obj.UniqueId.GetHashCode():0;
         }

      private static readonly DrawingDocumentComparer _instance=new DrawingDocumentComparer();
      }
   }
