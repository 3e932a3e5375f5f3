using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Jalmenex.ExternalData;
using ProgramRelayFBD.DomainLayer.DeviceTargets;
using Xunit;

namespace ProgramRelayFBD.Tests
{
    public class DeviceDescriptionsTests
    {
        [Fact]
        public void ObsoleteDeviceIsListedWithTheLastVersionThatSupportedIt()
        {
            // Read as ObsoleteDeviceTargetRepository reads it; the repository itself loads 011 from
            // the program's folder, which is the test host's folder here.
            var serializer = new XmlSerializer(typeof(List<ObsoleteDeviceTargetInfo>));
            var list = (List<ObsoleteDeviceTargetInfo>)serializer.Deserialize(
                new SourceData().GetResource("Jalmenex.ExternalData.ObsoleteDeviceTargets.xml"));

            var obsolete = list.Single(item => item.DevValue == "pr100-24.1");
            Assert.Equal("PR100-24.1", obsolete.Name);
            Assert.Equal("1.0", obsolete.LastSupportedVersion);
        }
    }
}
