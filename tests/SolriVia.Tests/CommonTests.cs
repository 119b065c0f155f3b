using SolriVia.common;
using System;
using System.IO;
using System.Linq;
using Windows.ApplicationModel;
using Windows.Management.Deployment;
using Xunit;

namespace SolriVia.Tests
{
    public class CommonTests : AppTest
    {
        [Fact]
        public void ToastIsStampedWhenShown()
        {
            new Nortification().InfoToast("テスト");
            Assert.StartsWith("[toast " + DateTime.Now.ToString("yyyy/MM/dd"), output.ToString());
            Assert.Contains("WorkLog PC Connector / テスト", output.ToString());
        }

        [Fact]
        public void LoggerWritesTimestampedLinesOnFlush()
        {
            Constants.logger.Error("X Exception Message:ログ");
            Constants.logger.Flush();
            string logFile = Path.Combine(Constants.BaseFilePath, Constants.logs, DateTime.Now.ToString("yyyyMMdd") + ".log");
            using (FileStream stream = new FileStream(logFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                Assert.Contains("[ERROR] X Exception Message:ログ", new StreamReader(stream).ReadToEnd());
            }
        }

        [Fact]
        public void NewerAppInstallerFileIsInstalledFromInstallerRoot()
        {
            string appInstaller = Path.Combine(Constants.BaseFilePath, "SolriVia.appinstaller");
            File.WriteAllText(appInstaller, "<AppInstaller Version=\"999.0.0.0\" />");
            Environment.SetEnvironmentVariable("APPINSTALLER_URI", appInstaller);
            try
            {
                new MsixPackageUpd().CheckForAppInstallerUpdatesAndLaunchAsync(Package.Current.Id.FullName, new PackageManager().GetDefaultPackageVolume());
                WaitFor(() => output.ToString().Contains("[appinstaller] install from " + Properties.Settings.Default.INSTALLER_ROOT));
                Assert.Contains("最新バージョンにアップデートします。", output.ToString());
            }
            finally
            {
                Environment.SetEnvironmentVariable("APPINSTALLER_URI", null);
            }
        }
    }
}
