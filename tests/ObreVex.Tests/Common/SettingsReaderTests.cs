/*
 * Writes a small XML file to a temporary path and checks that SettingsReader.Read fills an
 * existing settings object in place. A nested element sets only the properties it names, and a
 * section with no element keeps its initial values. "True" is read into a bool, and a list element
 * gives one item per child, in document order.
 */
using System.Collections.Generic;
using System.IO;
using Brarovo.Front.Api.ObreVex.Common;
using Xunit;

namespace ObreVex.Tests.Common
{
    public class SettingsReaderTests
    {
        public class Section
        {
            /// <summary>
            /// These initial values show what the file leaves alone: Server gets only Port, so its
            /// Name must stay "default", and Missing has no element, so its Port stays 1.
            /// </summary>
            public int Port { get; set; } = 1;
            public string Name { get; set; } = "default";
        }

        public class Key
        {
            public string Name { get; set; }
            public string Value { get; set; }
        }

        public class Settings
        {
            public Section Server { get; set; } = new();
            public Section Missing { get; set; } = new();
            public bool Enabled { get; set; }
            public List<Key> Keys { get; set; } = new();
        }

        [Fact]
        public void Read_FillsNestedSectionsAndListsAndKeepsDefaults()
        {
            var path = Path.GetTempFileName();
            File.WriteAllText(path, @"<Settings>
  <Server><Port>9000</Port></Server>
  <Enabled>True</Enabled>
  <Keys><Key><Name>01</Name><Value>BumpOrderOne</Value></Key><Key><Name>1F</Name><Value>LightningViewDropOrders</Value></Key></Keys>
</Settings>");
            var settings = new Settings();

            SettingsReader.Read(path, settings);
            File.Delete(path);

            Assert.Equal(9000, settings.Server.Port);
            Assert.Equal("default", settings.Server.Name);
            Assert.Equal(1, settings.Missing.Port);
            Assert.True(settings.Enabled);
            Assert.Equal(new[] { "01:BumpOrderOne", "1F:LightningViewDropOrders" },
                settings.Keys.ConvertAll(k => k.Name + ":" + k.Value));
        }
    }
}
