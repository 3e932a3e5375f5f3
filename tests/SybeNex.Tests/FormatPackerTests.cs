/*
 * Checks the binary layout the packer gives a tree of format objects and attributes, and the text
 * dump of that tree. Each object is written as a six-byte header, then its attributes, then its
 * children. Trees past the 16-bit length limit are also covered: the packer writes a zero length,
 * appends a size attribute to the object, and gives the same bytes when the tree is packed again.
 */
using System;
using System.Collections.Generic;
using SybeNex;
using Xunit;

namespace SybeNex.Tests
{
    public class FormatPackerTests
    {
        /// <summary>
        /// Builds a root of type 7 with ID 0x0102, one 4-byte attribute and one empty child of type
        /// 2 with ID 3.
        /// </summary>
        private static FormatObject Tree()
        {
            var child = new FormatObject(new List<FormatObject>(), new List<FormatAttribute>(), 2, 3);
            var speed = new FormatAttribute(1, 0x29, new byte[] { 1, 0, 0, 0 });
            return new FormatObject(new List<FormatObject> { child }, new List<FormatAttribute> { speed }, 7, 0x0102);
        }

        [Fact]
        public void PackObj_LaysOutHeaderAttributesThenChildren()
        {
            byte[] bytes = new FormatPacker().PackObj(Tree());

            // Each header holds a leading 0, the type, a little-endian 16-bit total length and a
            // little-endian 16-bit ID. The root's length 20 is 6 for its header, 8 for the
            // attribute and 6 for the child.
            Assert.Equal(new byte[]
            {
                0, 7, 20, 0, 2, 1,
                1, 8, 0, 0x29, 1, 0, 0, 0,
                0, 2, 6, 0, 3, 0
            }, bytes);
        }

        [Fact]
        public void PackAttr_PutsTheRecordLengthAfterTheId()
        {
            byte[] bytes = new FormatPacker().PackAttr(new FormatAttribute(9, 0x19, new byte[] { 0x34, 0x12 }));

            // The length 6 counts the whole record: 1 byte of ID, 2 of length, 1 of type and 2 of
            // data.
            Assert.Equal(new byte[] { 9, 6, 0, 0x19, 0x34, 0x12 }, bytes);
        }

        [Fact]
        public void ToString_DumpsTheTreeWithTypeAndAttributeNames()
        {
            string dump = Tree().ToString(
                new Dictionary<string, byte> { { "Root", 7 }, { "Child", 2 } },
                new Dictionary<string, Dictionary<string, byte>> { { "Root", new Dictionary<string, byte> { { "Speed", 1 } } } });

            string[] lines = dump.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            // The ID prints in decimal, so 0x0102 appears as 258; nesting is shown by two spaces
            // per level.
            Assert.Equal("Obj ID = 258 TypeId = 7 TypeIdName = Root ChildrenCount = 1", lines[0]);
            // Attribute type 0x29 prints as 41 and is named Uint32.
            Assert.Equal("  Attr ID = 1, Name = Speed, Type = 41, Type =  Uint32, Value = 1", lines[1]);
            Assert.Equal("  Obj ID = 3 TypeId = 2 TypeIdName = Child ChildrenCount = 0", lines[2]);
        }

        [Fact]
        public void PackObj_PastSixtyFourKilobytes_WritesZeroLengthAndASizeAttribute()
        {
            var big = new FormatAttribute(1, 0x71, new byte[70000]);
            var root = new FormatObject(new List<FormatObject>(), new List<FormatAttribute> { big }, 7, 1);

            byte[] bytes = new FormatPacker().PackObj(root);

            Assert.Equal(0, BitConverter.ToUInt16(bytes, 2));
            // The size attribute follows the 6-byte header and the 4-byte-header attribute with
            // its 70,000 bytes of data.
            int sizeAttribute = 6 + 70004;
            Assert.Equal(new byte[] { 255, 8, 0, 0x29 }, new ArraySegment<byte>(bytes, sizeAttribute, 4));
            // The size attribute holds the total packed length as a 32-bit value.
            Assert.Equal((uint)bytes.Length, BitConverter.ToUInt32(bytes, sizeAttribute + 4));
        }

        [Fact]
        public void PackObj_PastSixtyFourKilobytes_GivesTheSameBytesEachTime()
        {
            var big = new FormatAttribute(1, 0x71, new byte[70000]);
            var root = new FormatObject(new List<FormatObject>(), new List<FormatAttribute> { big }, 7, 1);
            var packer = new FormatPacker();

            byte[] first = packer.PackObj(root);

            // Packing a second time gives identical bytes, so the size attribute added on the
            // first pass is not duplicated.
            Assert.Equal(first, packer.PackObj(root));
        }

        [Fact]
        public void ToString_OfAnObjectPackedPastSixtyFourKilobytes_ReadsItsSizeAttribute()
        {
            var big = new FormatAttribute(1, 0x71, new byte[70000]);
            var root = new FormatObject(new List<FormatObject>(), new List<FormatAttribute> { big }, 7, 1);
            byte[] bytes = new FormatPacker().PackObj(root);

            string dump = root.ToString(new Dictionary<string, byte>(), new Dictionary<string, Dictionary<string, byte>>());

            string[] lines = dump.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            // Packing left the size attribute on the object itself, so the dump lists it as the
            // third line; empty name maps leave the type and attribute names blank.
            Assert.Equal("  Attr ID = 255, Name = , Type = 41, Type =  Uint32, Value = " + bytes.Length, lines[2]);
        }
    }
}
