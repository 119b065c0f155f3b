using SolriVia.common;
using System.IO;
using Xunit;

namespace SolriVia.Tests
{
    public class ConfigSetUpTests : AppTest
    {
        [Fact]
        public void NewFileWithDefaultsThenStoredTokenSignsIn()
        {
            ConfigSetUp.initialize();
            Assert.True(File.Exists(Constants.LocalUserSettingPath));
            Assert.Equal("", Constants.localUserSetting.appSettings.accessToken);
            Assert.Equal(Properties.Settings.Default.PostDevURL, Properties.Settings.Default.PostURL);

            Constants.localUserSetting.appSettings.accessToken = "stored";
            Constants.localUserSetting.updLocalUserSetting();
            Properties.Settings.Default.signinstate = false;
            ConfigSetUp.initialize();
            Assert.True(Properties.Settings.Default.signinstate);
            Assert.Equal("stored", Properties.Settings.Default.Token);
        }

        [Fact]
        public void FirstRunTakesTheInstallersSettings()
        {
            Directory.CreateDirectory(Constants.InstallerBaseFilePath);
            File.WriteAllText(Constants.InstallerFilePath, "<localUserSetting><appSettings><userId>installer-user</userId></appSettings></localUserSetting>");
            try
            {
                ConfigSetUp.initialize();
                Assert.Contains("installer-user", File.ReadAllText(Constants.LocalUserSettingPath));
            }
            finally
            {
                File.Delete(Constants.InstallerFilePath);
            }
        }
    }
}
