/*
 * Builds a tree of objects, each with a type id, a two-byte instance id, a list of attributes and
 * a list of children, and either packs the tree depth-first into bytes or prints it as indented
 * text. GetObjectBytes writes the header and the attribute bytes, appends each child's packed
 * bytes by recursion, and inserts the total length last. When the total does not fit in two bytes,
 * the length field is zeroed and a size attribute with id 255 holding a four-byte length is added
 * to the attribute list, so packing changes the object's own state. The ToString overloads walk
 * the same tree, and each level indents two more spaces.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SybeNex
{
    public class FormatObject
    {
        private readonly List<FormatObject> _childFormatObjects;
        private readonly List<FormatAttribute> _attibutes;
        private readonly byte _typeId;
        private readonly ushort _instanceId;

        /// <summary>
        /// The length is inserted after the leading zero byte and the type id, giving 0, type,
        /// length, instance id, attributes, children.
        /// </summary>
        private const byte FormattedObjectSizePosition = 2;
        private const byte SizeAttributeId = 255;
        /// <summary>
        /// 0x29 splits into kind 1 and data code 5, which FormatAttribute prints as Uint32.
        /// </summary>
        private const byte SizeAttributeType = 0x29;

        public IEnumerable<FormatObject> ChildFormatObjects
        {
            get{ return _childFormatObjects;}
        }
        public IEnumerable<FormatAttribute> Attibutes
        {
            get { return _attibutes; }
        }
        public byte TypeId
        {
            get { return _typeId; }
        }
        public ushort InstanceId
        {
            get { return _instanceId; }
        }

        /// <summary>
        /// Both lists are held by reference; packing removes from and adds to the attribute list
        /// that was passed in.
        /// </summary>
        public FormatObject(List<FormatObject> childFormatObjects, List<FormatAttribute> attibutes, byte typeId, ushort instanceId)
        {
            _childFormatObjects = childFormatObjects;
            _attibutes = attibutes;
            _typeId = typeId;
            _instanceId = instanceId;
        }

        internal byte[] GetObjectBytes()
        {
            // The first byte is a constant zero, and the instance id follows the type id in
            // machine byte order.
            var bytesToConverting = new List<byte>{0, TypeId};
            bytesToConverting.AddRange(System.BitConverter.GetBytes(InstanceId));
            int objectBytesLength;
            int attibutesBytesLength;
            // Dropping every id-255 attribute first keeps a second pack from writing the one added
            // by an earlier pack, and it also drops any such attribute that was passed in.
            _attibutes.RemoveAll(attibute => attibute.AttibuteID == SizeAttributeId);
            foreach (var attibute in Attibutes)
            {
                bytesToConverting.AddRange(attibute.GetAttributeBytes());
            }
            // This count marks where the attribute bytes end and the children begin, which is
            // where a size attribute must go.
            attibutesBytesLength = bytesToConverting.Count;
            foreach (var childObjects in ChildFormatObjects)
            {
                // Each child packs itself by recursion, with its own length field and, if it is
                // large, its own size attribute.
                bytesToConverting.AddRange(childObjects.GetObjectBytes());
            }
            // The two added bytes are the length field, which is not inserted yet; a 4-byte header
            // plus 20 attribute bytes gives 26.
            objectBytesLength = bytesToConverting.Count + 2;
            if (objectBytesLength > ushort.MaxValue)
            {
                // This adds the attribute to _attibutes; the one of an earlier pack was dropped above.
                AddSizeAttribute(bytesToConverting, objectBytesLength,attibutesBytesLength);
                // A zero in the length field marks that the real length is in the size attribute.
                objectBytesLength = 0;
            }
            // Inserted last, so the earlier counts and the attribute insertion index stay valid;
            // on overflow these are two zero bytes, matching the 2 already counted.
            bytesToConverting.InsertRange(FormattedObjectSizePosition, System.BitConverter.GetBytes((ushort)objectBytesLength));
            return bytesToConverting.ToArray();
        }
        /// <summary>
        /// The value is the object size plus the size attribute's own length. The first
        /// construction only measures that length, which is 8 for a 4-byte value, so size 70000 is
        /// stored as 70008.
        /// </summary>
        private void AddSizeAttribute (List<byte> bytes,int size,int lastAttributeIndex)
        {
            // This first instance only measures the packed length of a four-byte-valued attribute.
            var sizeAttibute = new FormatAttribute(SizeAttributeId,SizeAttributeType,System.BitConverter.GetBytes(size));
            var attributeSize = size + sizeAttibute.GetAttributeBytes().Length;
            sizeAttibute = new FormatAttribute(SizeAttributeId, SizeAttributeType, System.BitConverter.GetBytes(attributeSize));
            // Kept in the attribute list, so the text output after packing shows it.
            _attibutes.Add(sizeAttibute);
            // Inserted after this object's attributes and before the children's bytes; once the
            // two-byte field is added, the stored value equals the final array length.
            bytes.InsertRange(lastAttributeIndex,sizeAttibute.GetAttributeBytes());
        }
        /// <summary>
        /// The root line has no indent, and attributes and children get two spaces. Each child's
        /// text already ends with a line break, so AppendLine leaves a blank line after every
        /// child.
        /// </summary>
        public override string ToString()
        {
            var str = new StringBuilder();
            var thisObject = string.Format("Obj ID = {0} TypeId = {1}", InstanceId, TypeId);
            str.AppendLine(thisObject);
            foreach (var attibute in Attibutes)
            {
                str.AppendLine(attibute.ToString("  "));
            }
            foreach (var childObject in ChildFormatObjects)
            {
                str.AppendLine(childObject.ToString("  "));
            }
            return str.ToString();
        }
        /// <summary>
        /// Same layout as the public overload but prefixed by indent, with each nested level adding
        /// two spaces.
        /// </summary>
        private string ToString(string indent)
        {
            var str = new StringBuilder();
            var thisObject = string.Format("Obj ID = {0} TypeId = {1}", InstanceId, TypeId);
            thisObject = indent + thisObject;
            str.AppendLine(thisObject);
            foreach (var attibute in Attibutes)
            {
                str.AppendLine(attibute.ToString(indent + "  "));
            }
            foreach (var childObject in ChildFormatObjects)
            {
                str.AppendLine(childObject.ToString(indent + "  "));
            }
            return str.ToString();
        }
        /// <summary>
        /// The type name is the first key whose byte matches TypeId, and that name selects which
        /// attribute-name dictionary this object's attributes use.
        /// </summary>
        public string ToString(Dictionary<string, byte> typeNamesDictionary,
            Dictionary<string, Dictionary<string, byte>> controlsDictionary)
        {
            var str = new StringBuilder();
            var name = typeNamesDictionary.FirstOrDefault(x => x.Value == TypeId).Key;
            // A type with no matching name, or one mapped under an empty key, prints as NoName and
            // looks up its controls under that name.
            if (string.IsNullOrEmpty(name))
                name = "NoName";
            var thisObject = string.Format("Obj ID = {0} TypeId = {1} TypeIdName = {2} ChildrenCount = {3}", InstanceId, TypeId,name,_childFormatObjects.Count);
            str.AppendLine(thisObject);
            Dictionary<string, byte> controlAttrDictionayry;
            controlsDictionary.TryGetValue(name, out controlAttrDictionayry);
            // A type with no control entry gets an empty dictionary, so its attributes print with
            // blank names.
            if (controlAttrDictionayry == null)
            {
                controlAttrDictionayry = new Dictionary<string, byte>();
            }
            foreach (var attibute in Attibutes)
            {
                str.AppendLine(attibute.ToString("  ",controlAttrDictionayry));
            }
            foreach (var childObject in ChildFormatObjects)
            {
                // Calls the private overload, so children start at two spaces and indent further
                // at each level.
                str.AppendLine(childObject.ToString("  ", typeNamesDictionary, controlsDictionary));
            }
            return str.ToString();
        }
        /// <summary>
        /// Indented form of the dictionary overload; the same NoName and empty-dictionary fallbacks
        /// apply at every depth.
        /// </summary>
        private string ToString(string indent,Dictionary<string,byte> typeNamesDictionary,Dictionary<string,Dictionary<string,byte>> controlsDictionary)
        {
            var str = new StringBuilder();
            var name = typeNamesDictionary.FirstOrDefault(x => x.Value == TypeId).Key;
            if (string.IsNullOrEmpty(name))
                name = "NoName";
            var thisObject = string.Format("Obj ID = {0} TypeId = {1} TypeIdName = {2} ChildrenCount = {3}", InstanceId, TypeId, name, _childFormatObjects.Count);
            thisObject = indent + thisObject;
            str.AppendLine(thisObject);
            Dictionary<string, byte> controlAttrDictionayry;
             controlsDictionary.TryGetValue(name,out controlAttrDictionayry);
             if (controlAttrDictionayry == null)
             {
                 controlAttrDictionayry = new Dictionary<string, byte>();
             }
            foreach (var attibute in Attibutes)
            {
                str.AppendLine(attibute.ToString(indent + "  ",controlAttrDictionayry));
            }
            foreach (var childObject in ChildFormatObjects)
            {
                str.AppendLine(childObject.ToString(indent + "  ", typeNamesDictionary, controlsDictionary));
            }
            return str.ToString();
        }
}
}
