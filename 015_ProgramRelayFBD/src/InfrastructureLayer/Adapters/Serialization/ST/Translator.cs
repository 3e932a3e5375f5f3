/*
 * Converts store model values into domain types. It maps integer data types to VariableType, pairs
 * index arrays into array ranges and back, and parses a string value according to its variable
 * type.
 */
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.ST;
using System;
using System.Collections.Generic;
using System.Linq;
using DomainTemplates;
using Jalmenex.ProgrammableRelay;
using ArrayRange = ProgramRelayFBD.DomainLayer.ST.ArrayRange;


namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.ST
{
   internal sealed class Translator
   {
      /// <summary>
      /// Enum.ToObject does not check that the number is defined, so unknown integers pass through.
      /// Only None is replaced, with Boolean.
      /// </summary>
      internal static VariableType FromDataType(int dataType)
      {
         var vt = (VariableType)Enum.ToObject(typeof(VariableType), dataType);
         return vt == VariableType.None ? VariableType.Boolean : vt;
      }

      internal static IEnumerable<ArrayRange> From(ArrayRangesStoreModel s)
      {
         // Start[i] is paired with End[i]. For example, Start [0, 1] and End [3, 5] give (0, 3)
         // and (1, 5). Evaluation is lazy, so a shorter End array throws IndexOutOfRangeException
         // during enumeration, and extra End items are ignored.
         return s.Start.Select((item, i) => new ArrayRange(item, s.End[i]));
      }

      internal static ArrayRangesStoreModel To(IReadOnlyList<ArrayRange> ranges)
      {
         // Start and End are built from the same list in the same order, so their lengths always
         // match.
         return new ArrayRangesStoreModel
         {
            Start = ranges.Select(item => item.StartIndex).ToArray(),
            End = ranges.Select(item => item.EndIndex).ToArray()
         };
      }

      /// <summary>
      /// A null value returns null before the type is checked. Convert.ToSingle parses with the
      /// current culture. Any type other than None, Float, UnsignedInteger32 and Boolean throws
      /// NotSupportedException.
      /// </summary>
      internal static object? From(string? value, VariableType variableType)
      {
         return variableType switch
                {
                   _ when value is null => null,
                   VariableType.None => Convert.ToBoolean(value),
                   VariableType.Float => Convert.ToSingle(value),
                   VariableType.UnsignedInteger32 => Convert.ToUInt32(value),
                   VariableType.Boolean => Convert.ToBoolean(value),
                   _ => throw new NotSupportedException()
                };
      }
   }
}
