/*
 * Exercises the version 2 container description format. The format is text with bracketed sections
 * closed by a matching [/NAME] line, key=value lines, attributes in angle brackets and quoted
 * string tables. The text is encoded as code page 1251, deserialized into a list of
 * DescriptionItem trees, and then checked for a byte-exact round trip and for parser errors. The
 * tests also cover descriptor lookup by parameter id, building a parameter catalog with
 * per-instance changes, and editing LINKS sections. The shared fixture has two value nodes whose
 * descriptors carry M0x0d values 7 and 8, the ids the tests look them up by.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Jalmenex.DeviceContainersVer2;
using Jalmenex.DeviceContainersVer2.Entities;
using Jalmenex.DeviceContainersVer2.Services;
using Jalmenex.DeviceContainersVer2.ValueObjects;
using Xunit;

namespace Jalmenex.DeviceContainersVer2.Tests
{
    public class ContainerDescriptionTests
    {
        /// <summary>
        /// Lines end with CRLF, and the whole text is compared after a round trip. Any change here
        /// in spacing, order, quoting or line endings must therefore match what the serializer
        /// writes.
        /// </summary>
        private const string Container =
            "[CONTAINER]\r\n" +
            "NAME=DI8\r\n" +
            "[/CONTAINER]\r\n" +
            "[NODE_KAT]\r\n" +
            "PROPERTY=PR_ROOT\r\n" +
            "DESCRIPTOR=DES_ROOT\r\n" +
            "[NODE]\r\n" +
            "PROPERTY=PR_U16\r\n" +
            "VALUE<0x0010>=VAL_FILTER\r\n" +
            "DESCRIPTOR=DES_FILTER\r\n" +
            "[/NODE]\r\n" +
            "[NODE]\r\n" +
            "PROPERTY=PR_MODE\r\n" +
            "VALUE<0x0012>=VAL_MODE\r\n" +
            "DESCRIPTOR=DES_MODE\r\n" +
            "[/NODE]\r\n" +
            "[/NODE_KAT]\r\n" +
            "[PROPERTIES]\r\n" +
            "[PROPERTY PR_U16]\r\n" +
            "TYPE=UNSIGNED\r\n" +
            "SIZE=2\r\n" +
            "[/PROPERTY]\r\n" +
            "[PROPERTY PR_MODE]\r\n" +
            "TYPE=ENUM\r\n" +
            "SIZE=1\r\n" +
            "[/PROPERTY]\r\n" +
            "[/PROPERTIES]\r\n" +
            "[DESCRIPTORS]\r\n" +
            "[DESCRIPTOR DES_ROOT]\r\n" +
            "M0x82=\"Входы\"\r\n" +
            "[/DESCRIPTOR]\r\n" +
            "[DESCRIPTOR DES_FILTER]\r\n" +
            "M0x82=\"Фильтр\"\r\n" +
            "M0x03=0x0100\r\n" +
            "M0x06=10\r\n" +
            "M0x0d=7\r\n" +
            "[/DESCRIPTOR]\r\n" +
            "[DESCRIPTOR DES_MODE]\r\n" +
            "M0x82=\"Режим\"\r\n" +
            "M0x09=1\r\n" +
            "M0x0d=8\r\n" +
            "[/DESCRIPTOR]\r\n" +
            "[/DESCRIPTORS]\r\n" +
            "[STRINGS 0x82]\r\n" +
            "\"мс\",\r\n" +
            "\"Выкл\",\r\n" +
            "\"Вкл\",\r\n" +
            "[/STRINGS]\r\n";

        /// <summary>
        /// ToList runs inside the using block, so deserialization is complete before the memory
        /// stream is disposed.
        /// </summary>
        private static List<DescriptionItem> Load(string text)
        {
            var serializer = new DescriptionItemSerializer();
            using (var stream = new MemoryStream(Encoding.GetEncoding(1251).GetBytes(text)))
            {
                return serializer.Deserialize(stream).ToList();
            }
        }

        [Fact]
        public void Serializer_WritesBackWhatItRead()
        {
            IDescriptionItemSerializer serializer = new DescriptionItemSerializer();
            var items = Load(Container);

            // The round trip is checked on a clone, so both Clone and Serialize must reproduce the
            // original text byte for byte.
            var copy = items.Clone(serializer);

            Assert.Equal(Container, Encoding.GetEncoding(1251).GetString(serializer.Serialize(copy).ToArray()));
            Assert.Equal("DI8", copy.GetContainerName());
            // The item returned by GetItemWithChildren holds the NODE entries. Its first NODE is
            // the filter node. That node's VALUE line carries 0x0010 as its angle-bracket
            // attribute and VAL_FILTER as its value.
            var filter = copy.GetItemWithChildren().GetNodes("NODE").First();
            Assert.Equal("0x0010", filter.GetPropertyAttribute("VALUE"));
            Assert.Equal("VAL_FILTER", filter.GetPropertyValue("VALUE"));
            // String table entries come back without their quotes and trailing commas, in file
            // order.
            Assert.Equal(new[] { "мс", "Выкл", "Вкл" }, copy.GetNodes("STRINGS").GetStrings("0x82"));
        }

        [Fact]
        public void Parser_RejectsASectionThatIsNotClosed()
        {
            // [LINKS] is opened but never closed by [/LINKS], so Parse throws FormatException.
            Assert.Throws<System.FormatException>(() => new DescriptionParser().Parse("[LINKS]\r\nLINK<a:1>=b:2\r\n"));
        }

        [Fact]
        public void Descriptors_AreFoundByIdAndTheirNodesByPositionAmongValueNodes()
        {
            var items = Load(Container);
            // Of the three descriptors, only DES_MODE carries M0x0d=8.
            var section = new FindDescriptorSectionService().FindByParameterId("8", items);

            // The index counts position only among nodes that have a VALUE line. DES_MODE belongs
            // to the second such NODE, so the index is 1. A predicate that matches nothing gives
            // -1.
            var index = items.GetItemWithChildren().FindNodeWithValueIndex(item =>
                string.Equals(item.GetPropertyValue("DESCRIPTOR"), section.Name));

            Assert.Equal("DES_MODE", section.Name);
            Assert.Equal(1, index);
            // No descriptor has id 9, so the lookup returns null rather than throwing.
            Assert.Null(new FindDescriptorSectionService().FindByParameterId("9", items));
            Assert.Equal(-1, items.GetItemWithChildren().FindNodeWithValueIndex(item => false));
        }

        [Fact]
        public void ChangesOfAnInstance_ReachItsParametersButNotTheTemplate()
        {
            var items = Load(Container);
            // A single container instance that overrides M0x06 of parameter 7, changing the loaded
            // 10 to 25.
            var changes = new Changes("DI8", new DescriptionNodeValue(7, "M0x06", "25"));

            // The factory gets the PROPERTY and DESCRIPTOR children, the descriptor finder and the
            // changes. The catalogs built from NODE_KAT are then flattened and keyed by UniqueId,
            // which here is 7 or 8. ToDictionary throws if two parameters share an id.
            var parameters = new ParametersCatalogFactory(
                    items.GetNodes("PROPERTIES").SelectMany(item => item.Children),
                    items.GetNodes("DESCRIPTORS").SelectMany(item => item.Children),
                    new FindDescriptorSectionService(),
                    2,
                    changes)
                .CreateCatalogWithParameters(items.GetNodes("NODE_KAT"), new StringConverter(), new AutoParamSettings(0x0100, 0x20), null)
                .SelectMany(catalog => catalog.GetParameters())
                .ToDictionary(item => item.UniqueId);

            // The expected register 0x0140 is not the descriptor's M0x03 value 0x0100 copied as
            // is. PR_U16 is UNSIGNED with SIZE=2, which gives ushort. DisplayName keeps the quotes
            // of the M0x82 entry.
            Assert.Equal("0x0140", parameters[7].GetModbusRegister());
            Assert.Equal(typeof(ushort), parameters[7].ValueType.Type);
            Assert.Equal("\"Фильтр\"", parameters[7].DisplayName);
            // PR_MODE is an ENUM, so its display type is EnumValuePointer. String number 1 matches
            // its M0x09=1, while the filter has no M0x09 and gets -1.
            Assert.Equal(typeof(EnumValuePointer), parameters[8].DisplayType.Type);
            Assert.Equal(1, parameters[8].StringNumber);
            Assert.Equal(-1, parameters[7].StringNumber);
            // Building the catalog with the changes leaves the loaded descriptor at its default of
            // 10. Only UpdateDescriptorNodeValues writes 25 into the items.
            Assert.Equal("10", new FindDescriptorSectionService().FindByParameterId("7", items).GetDefaultValue());

            items.UpdateDescriptorNodeValues(changes.GetValues());
            Assert.Equal("25", new FindDescriptorSectionService().FindByParameterId("7", items).GetDefaultValue());
        }

        [Fact]
        public void Links_AreWrittenByVariableNameAndModifiersFoundByIndexOrValue()
        {
            // CONTAINERS maps variable names to container names. LINKS lines have the form
            // modifier<variable:point>=value, where the point is either a node index or a value
            // name.
            var items = Load(
                "[CONTAINERS]\r\ndi8_1=DI8$1\r\nlogic=Logic\r\n[/CONTAINERS]\r\n" +
                "[LINKS]\r\nM0x06<di8_1:VAL_MODE>=2\r\nM0x07<di8_1:1>=0\r\nM0x08<logic:4>=9\r\n[/LINKS]\r\n");
            var links = items.GetNodes("LINKS").Single();
            var names = new VariableNames(items.GetNodes("CONTAINERS").Single());

            // The same storage link is set twice, yet only one source link for di8_1 exists
            // afterwards. So setting an existing link replaces it instead of adding a second one.
            links.SetLinkValue(LinkPoint.AsContainerNodeWithIndex("DI8$1", 3), LinkPoint.AsStorageParameter(), names);
            links.SetLinkValue(LinkPoint.AsContainerNodeWithIndex("DI8$1", 3), LinkPoint.AsStorageParameter(), names);
            // The shadow-clone link from Logic point 4 to node 1 of DI8$1 is the only link that
            // has di8_1 as its destination.
            links.SetLinkValueAsShadowClone(LinkPoint.Create("Logic", 4), LinkPoint.AsContainerNodeWithIndex("DI8$1", 1), names);

            // Node 1 with value VAL_MODE collects both the modifier written by value name (M0x06)
            // and the one written by index 1 (M0x07).
            var node = links.GetContainerLinksWithModifiers(LinkPoint.AsContainerNodeWithValueAndIndex("di8_1", 1, "VAL_MODE")).ToList();
            var byIndex = links.GetContainerLinksWithModifiers(LinkPoint.AsContainerNodeWithIndex("di8_1", 1)).Single();
            Assert.Equal(new[] { "M0x06", "M0x07" }, node.Select(item => item.Name));
            Assert.True(node[0].IsDefaultValue());
            Assert.Equal("0", byIndex.Value);
            // Node 2 has neither a modifier by index nor one by VAL_FILTER, so the result is
            // empty.
            Assert.Empty(links.GetContainerLinksWithModifiers(LinkPoint.AsContainerNodeWithValueAndIndex("di8_1", 2, "VAL_FILTER")));
            // Only the three M lines count as modifier links. The LINK entries added above are not
            // among them.
            Assert.Equal(3, links.GetAllLinksWithModifiers().Count());
            Assert.Equal(new[] { "3" }, links.GetContainerLinksAsSource("di8_1").Select(item => item.Item2));
            Assert.Equal(new[] { "1" }, links.GetContainerLinksAsDestination("di8_1").Select(item => item.Item2));
            // The stored link uses the variable name di8_1, not the container name DI8$1, with
            // @STORAGE as the value.
            Assert.Contains("LINK<di8_1:3>=@STORAGE", Encoding.GetEncoding(1251).GetString(DescriptionItemSerializer.Serialize(items).ToArray()));
        }

        /// <summary>
        /// Resolves a container name to the single CONTAINERS key whose value matches. For example,
        /// DI8$1 becomes DI8\$1 and resolves to di8_1. Single throws if no variable, or several
        /// variables, carry that container.
        /// </summary>
        private sealed class VariableNames : IGenerateVariableNameService
        {
            private readonly DescriptionItem _containers;

            public VariableNames(DescriptionItem containers)
            {
                _containers = containers;
            }

            public string GetVariableNameByContainerName(string containerName)
            {
                return _containers.GetPropertyNamesByValue(containerName.Replace("$", "\\$")).Single();
            }
        }

        /// <summary>
        /// A fixed IContainerModel holding a container name and descriptor value overrides. The
        /// same instance feeds both the catalog factory and UpdateDescriptorNodeValues.
        /// </summary>
        private sealed class Changes : IContainerModel
        {
            private readonly DescriptionNodeValue[] _values;

            public Changes(string containerName, params DescriptionNodeValue[] values)
            {
                ContainerName = containerName;
                _values = values;
            }

            public string ContainerName { get; }

            public IEnumerable<DescriptionNodeValue> GetValues() => _values;
        }
    }
}
