/*
 * Checks ProductSettings. A set ApplicationDataDirectory reads back unchanged, the plant defaults
 * to Linz, and its data directory sits under Properties beside the executable. An empty value
 * falls back to a folder under the roaming application data; the test then restores the test
 * folder.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Siemens.WELTADOR.Framework;
using Xunit;

namespace GatewayLibrary.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void ApplicationDataDirectoryAndAnlageDefaults()
        {
            ProductSettings.ApplicationDataDirectory = TestConfig.ConfigDirectory;
            Assert.Equal(TestConfig.ConfigDirectory, ProductSettings.ApplicationDataDirectory);
            Assert.Equal("Linz", ProductSettings.Anlage);
            Assert.Equal(Application.StartupPath + "\\Properties\\Linz\\", ProductSettings.AnlageDataDirectory);

            ProductSettings.ApplicationDataDirectory = string.Empty;
            Assert.Equal(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Siemens\\InterFaceServer\\Config", ProductSettings.ApplicationDataDirectory);
            ProductSettings.ApplicationDataDirectory = TestConfig.ConfigDirectory;
        }
    }
}
