/*
 * Checks whether the installed MSIX package has an update through its App Installer source and,
 * when one is Available or Required, reinstalls from the App Installer URL in the settings. It
 * shows a toast first and passes ForceTargetAppShutdown, so the running target app is closed
 * during installation. A restart is registered through RelaunchHelper both at the start and right
 * before installation.
 */
using System;
using System.Runtime.InteropServices.WindowsRuntime;
using SolriVia.common;
using Newtonsoft.Json;
using Windows.ApplicationModel;
using Windows.Management.Deployment;

namespace SolriVia
{
    /// <summary>
    /// アップデート処理
    /// </summary>
    class MsixPackageUpd
    {
        /// <summary>
        /// Being async void, the method returns to its caller at the first await, and callers
        /// cannot await it or catch its exceptions.
        /// </summary>
        public async void CheckForAppInstallerUpdatesAndLaunchAsync(string targetPackageFullName, PackageVolume packageVolume)
        {
            var msg = new Nortification();
            RelaunchHelper.RegisterApplicationRestart(null, RelaunchHelper.RestartFlags.NONE);
            var pm = new PackageManager();
            var package = pm.FindPackageForUser("", targetPackageFullName);

            // Used as-is as the App Installer file URI; new Uri throws UriFormatException if the
            // setting is not an absolute URI.
            var appInstallerUrlStr = Properties.Settings.Default.INSTALLER_ROOT;
            
            PackageUpdateAvailabilityResult checkResult =
                await package.CheckUpdateAvailabilityAsync();
            
            Constants.logger.Info($"Check result is {checkResult.Availability}");
            Constants.logger.Info("target url : " + appInstallerUrlStr);

        // Both Available and Required lead to installation; NoUpdates, Unknown and any other value
        // leave the app untouched.
        switch (checkResult.Availability)

            {
                case Windows.ApplicationModel.PackageUpdateAvailability.Available:
                case Windows.ApplicationModel.PackageUpdateAvailability.Required:

                    msg.InfoToast("最新バージョンにアップデートします。Arkを再起動...");
                    // Closes the running target app, so if it is this app, code after the install
                    // call may never run.
                    AddPackageByAppInstallerOptions options = Windows.Management.Deployment.AddPackageByAppInstallerOptions.ForceTargetAppShutdown;
                    RelaunchHelper.RegisterApplicationRestart(null, RelaunchHelper.RestartFlags.NONE);
                    await pm.AddPackageByAppInstallerFileAsync(new Uri(appInstallerUrlStr),
                        options, packageVolume);
                    break;

                case Windows.ApplicationModel.PackageUpdateAvailability.NoUpdates:
                case Windows.ApplicationModel.PackageUpdateAvailability.Unknown:
                default:
                    break;
            }

        }
    }
}
