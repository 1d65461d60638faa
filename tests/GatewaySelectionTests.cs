/*
 * Tests how CustomizeGateway.SelectGateway decides whether a system's gateway is active. Reset
 * clears the loaded configuration through reflection and repoints the settings directories, so
 * each test reads GatewayConfig.xml afresh. Folder writes a given file into a new temporary
 * folder, which then serves as the plant configuration folder.
 */
using System;
using System.IO;
using System.Reflection;
using Siemens.WELTADOR.Framework;
using Xunit;

namespace GatewayLibrary.Tests
{
    public class GatewaySelectionTests
    {
        internal static void Reset(string anlageConfigDirectory)
        {
            // Nulls the private static xdConfigData so that the next SelectGateway loads the
            // configuration again instead of reusing the earlier document.
            typeof(CustomizeGateway).GetField("xdConfigData", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            ProductSettings.ApplicationDataDirectory = TestConfig.ConfigDirectory;
            ProductSettings.AnlageConfigDirectory = anlageConfigDirectory;
        }

        static string Folder(string gatewayConfig)
        {
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            File.WriteAllText(Path.Combine(folder, "GatewayConfig.xml"), gatewayConfig);
            return folder;
        }

        [Fact]
        public void ShippedConfigInApplicationDataFolderSelectsMsr()
        {
            Reset(string.Empty);
            Assert.True(CustomizeGateway.SelectGateway(CustomizeGateway.MSR));
            Assert.False(CustomizeGateway.SelectGateway(CustomizeGateway.ESDIS));
        }

        [Fact]
        public void PlantConfigFolderWinsAndDecides()
        {
            // With a plant folder set, its file decides. MSR is off although the shipped file
            // turns it on, and ARTIS with activ='yes' is on. ESDIS (absent), OTHER and KULTU (no
            // gateway element) all report false.
            Reset(Folder("<GatewayConfig><system name='MSR'><gateway activ='no'/></system>" +
                "<system name='ARTIS'><gateway activ='yes'/></system><system name='OTHER'><gateway activ='yes'/></system><system name='KULTU'/></GatewayConfig>"));
            Assert.False(CustomizeGateway.SelectGateway("MSR"));
            Assert.True(CustomizeGateway.SelectGateway("ARTIS"));
            Assert.False(CustomizeGateway.SelectGateway("ESDIS"));
            Assert.False(CustomizeGateway.SelectGateway("OTHER"));
            Assert.False(CustomizeGateway.SelectGateway("KULTU"));
        }

        [Fact]
        public void UnreadableConfigGivesGatewayConfigFileNotFound()
        {
            Reset(Folder("<GatewayConfig><system"));
            Exception e = Assert.Throws<Exception>(() => CustomizeGateway.SelectGateway("MSR"));
            Assert.Equal(TracingMessages.GatewayConfigFileNotFound, e.Message);
            // Restores the shipped configuration so that later tests do not read the unparsable
            // file.
            Reset(string.Empty);
        }
    }
}
