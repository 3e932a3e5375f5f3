/*
 * Holds one attribute as an id byte, a type byte and raw value bytes, and turns it into either a
 * packed byte form or a line of text. GetAttributeBytes lays out the id, a two-byte total length,
 * the type and the value. FormatObject calls it when packing and also to measure its own size
 * attribute. The plain text forms print the value as hex, while the dictionary overload splits the
 * type byte into a kind and a data code and decodes the value through ValueToString.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SybeNex
{
   public class FormatAttribute
   {
       private readonly byte _attibuteID;
       private readonly byte _valueType;
       private readonly byte[] _value;
       /// <summary>
       /// Names for the kind held in the low three bits of the type byte; kinds 5 to 7 have no
       /// entry, so they resolve to no name.
       /// </summary>
       private readonly Dictionary<byte, string> _typeAttrNameDictionary = new Dictionary<byte, string>() {  {0, "Reserved"}, 
                                                                                                            {1, "Constant"}, 
                                                                                                            {2, "VariableUID"}, 
                                                                                                            {3, "UID"},  
                                                                                                            {4, "ExtRef"} };
       /// <summary>
       /// Names for the data code held in the upper five bits of the type byte; a name is taken
       /// from here only when the kind is 1, but its keys decide for every kind which code reaches
       /// ValueToString.
       /// </summary>
       private readonly Dictionary<byte, string> _typeAttrDataNameDictionary = new Dictionary<byte, string>() {  {2, "Bool"}, 
                                                                                                                {3, "Uint8"},  
                                                                                                                {4, "Uint16"}, 
                                                                                                                {5, "Uint32"}, 
                                                                                                                {6, "Uint64"}, 
                                                                                                                {7, "Int16"},
                                                                                                                {9, "Int32"}, 
                                                                                                                {10, "Int64"}, 
                                                                                                                {11, "Float"},
                                                                                                                {12, "Double"},
                                                                                                                {13, "String"},
                                                                                                                {14, "Ptr"} };
       /// <summary>
       /// The length goes right after the id byte, so the packed order is id, length, type, value.
       /// </summary>
       private const byte FormattedAttributeSizePosition = 1;
       public byte AttibuteID
       {
           get { return _attibuteID; }
       }
       public byte ValueType
       {
           get { return _valueType; }
       }
       public IEnumerable<byte> Value
       {
           get { return _value; }
       }

       public FormatAttribute(byte attibuteId,byte valueType, byte[] value)
       {
           _attibuteID = attibuteId;
           _valueType = valueType;
           _value = value;
       }

       internal byte[] GetAttributeBytes()
       {
           var attributeBytes = new List<byte>{_attibuteID, _valueType};
           attributeBytes.AddRange(_value);
           // The two added bytes count the length field itself, so the value covers the whole
           // packed attribute: a 4-byte value gives 2 + 4 + 2 = 8.
           var attributeSize = attributeBytes.Count + 2;
           // BitConverter writes the ushort in machine byte order, so on little-endian hardware a
           // length of 8 becomes 08 00 between the id and the type byte.
           attributeBytes.InsertRange(FormattedAttributeSizePosition, BitConverter.GetBytes((ushort)attributeSize));
           return attributeBytes.ToArray();
       }

       public override string ToString()
       {
           // The value appears as dash-separated hex pairs, such as 01-0A-FF.
           var thisToString = string.Format("Attr ID = {0}, Type = {1}, Value = {2}",AttibuteID, ValueType,
               BitConverter.ToString(_value));
           return thisToString;
       }
       public string ToString(string indent)
       {
           var thisToString = string.Format("Attr ID = {0}, Type = {1}, Value = {2}", AttibuteID, ValueType,
               BitConverter.ToString(_value));
           return indent + thisToString;
       }
       public string ToString(string indent,Dictionary<string,byte> attrDictionary)
       {
            // Reverse lookup takes the first name whose byte equals this id; with no match, the
            // default pair gives a null name, which prints as blank.
            var attrName = attrDictionary.FirstOrDefault(x => x.Value == AttibuteID).Key;
           byte valueType = ValueType;
           // For 0x29 (41), the kind is 41 & 7 = 1 and the code is 41 >> 3 = 5, so the type reads
           // Uint32 and the value is decoded as a four-byte unsigned number.
           byte kind = (byte)(valueType & 7);
           byte dataTypeCode = (byte)(valueType >> 3);
           string attrDataType;
           // TryGetValue leaves attrDataType null for an unlisted kind, which later prints as
           // Error.
           _typeAttrNameDictionary.TryGetValue(kind, out attrDataType);
           if (kind == 1)
           {
               // For kind 1 the data name replaces the kind name; an unlisted code sets it back to
               // null, so such an attribute also prints Error.
               _typeAttrDataNameDictionary.TryGetValue(dataTypeCode,out attrDataType);
           }
           else if (kind == 3)
           {
               // Kind 3 values are decoded as Uint16 whatever the upper bits hold.
               dataTypeCode = 4;
           }
           if (!_typeAttrDataNameDictionary.ContainsKey(dataTypeCode))
           {
               // A data code that is not listed shows the raw bytes.
               dataTypeCode = 14;
           }
           if (string.IsNullOrEmpty(attrDataType))
           {
               attrDataType = "Error";
           }
           // Type appears twice: first the raw type byte, then the resolved name. A value with
           // fewer bytes than the chosen type needs makes the BitConverter call throw
           // ArgumentException.
           var thisToString = string.Format("Attr ID = {0}, Name = {1}, Type = {2}, Type =  {3}, Value = {4}", AttibuteID,
               attrName, ValueType, attrDataType , ValueToString(dataTypeCode,_value));
           return indent + thisToString;
       }
       /// <summary>
       /// Decodes by data-type code. A code that is not listed throws; ToString with
       /// dictionaries passes 14 (raw bytes) for such a code.
       /// </summary>
       private string ValueToString(byte flag2,byte[] valueBytes)
       {
           switch (flag2)
           {
               case 2:
                   return System.BitConverter.ToBoolean(valueBytes, 0).ToString();
               case 3:
                   // Only the first byte is read; an empty array throws IndexOutOfRangeException.
                   return valueBytes[0].ToString();
               case 4:
                   return System.BitConverter.ToUInt16(valueBytes, 0).ToString();
               case 5:
                   return System.BitConverter.ToUInt32(valueBytes, 0).ToString();
               case 6:
                   return System.BitConverter.ToUInt64(valueBytes, 0).ToString();
               case 7:
                   return System.BitConverter.ToInt16(valueBytes, 0).ToString();
               case 9:
                   return System.BitConverter.ToInt32(valueBytes, 0).ToString();
               case 10:
                   return System.BitConverter.ToInt64(valueBytes, 0).ToString();
               case 11:
                   return System.BitConverter.ToSingle(valueBytes, 0).ToString();
               case 12:
                   return System.BitConverter.ToDouble(valueBytes, 0).ToString();
               case 13:
                   // Every byte of the array is decoded as text with code page 1251; nothing is
                   // trimmed.
                   return System.Text.Encoding.GetEncoding(1251).GetString(valueBytes);
               case 14:
                   // Hex pairs joined by dashes, the same as the plain ToString.
                   return System.BitConverter.ToString(valueBytes);
               default:
                   throw new System.ArgumentException("Wrong first augment in 'private string ValueToString(byte flag2,byte[] valueBytes')");
           }
       }
   }
}
