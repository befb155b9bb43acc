/*
 * Tests how ConfigClass reads and writes named connection strings. The first test reads from a
 * temporary XML file. The second saves a fresh value into the running program's configuration file
 * and reads it back from that file.
 */
using System;
using System.IO;
using LinePrint.Logic;
using Xunit;

namespace LinePrint.Tests
{
    /// <summary>
    /// Jobs 1 and 2: connection strings in XML config files.
    /// </summary>
    public class ConfigTests
    {
        [Fact]
        public void GetConfigValue_ReadsTheNamedConnectionString()
        {
            using (StandInFolder folder = new StandInFolder())
            {
                File.WriteAllText(folder.File("app.config"), "<configuration><connectionStrings>"
                    + "<add name=\"A\" connectionString=\"Data Source=a\" /><add name=\"B\" connectionString=\"Data Source=b\" />"
                    + "</connectionStrings></configuration>");

                Assert.Equal("Data Source=b", new ConfigClass().GetConfigValue(folder.File("app.config"), "B"));
                // A name that is not in the file gives an empty string, not null and not an
                // exception.
                Assert.Equal("", new ConfigClass().GetConfigValue(folder.File("app.config"), "C"));
            }
        }

        [Fact]
        public void SaveConfig_ChangesTheRunningProgramsConfigFile()
        {
            string configFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
            // A new GUID on each run makes sure the value read back comes from this save and not
            // from an earlier run.
            string value = "Data Source=" + Guid.NewGuid().ToString("N");

            Assert.Equal("yes", new ConfigClass().SaveConfig(value, "LinePrint"));

            Assert.Equal(value, new ConfigClass().GetConfigValue(configFile, "LinePrint"));
        }
    }
}
