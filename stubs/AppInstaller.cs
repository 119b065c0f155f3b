/*
 * 代替 (stand-in): App Installer による配置 (Windows.ApplicationModel, Windows.Management.Deployment)。
 * パッケージのバージョンは実行中のアセンブリのバージョン。更新の有無は、環境変数 APPINSTALLER_URI が指す
 * App Installer ファイル (パスまたは http の URL) の Version 属性と比べて決める。未設定なら NoUpdates、
 * 読めなければ Error。
 * インストールは行わず、どの URI からどのオプションでインストールするかを標準出力に書く。
 * プロジェクトが呼ぶメンバーだけを持つ。
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml.Linq;
using Windows.ApplicationModel;

namespace Windows.ApplicationModel
{
    public enum PackageUpdateAvailability
    {
        Unknown,
        NoUpdates,
        Available,
        Required,
        Error
    }

    public sealed class PackageUpdateAvailabilityResult
    {
        internal PackageUpdateAvailabilityResult(PackageUpdateAvailability availability)
        {
            Availability = availability;
        }

        public PackageUpdateAvailability Availability { get; }
    }

    public sealed class PackageId
    {
        internal PackageId(string fullName)
        {
            FullName = fullName;
        }

        public string FullName { get; }
    }

    public sealed class Package
    {
        private static readonly AssemblyName Running = (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName();

        internal Package(string fullName)
        {
            Id = new PackageId(fullName);
        }

        public static Package Current { get; } = new Package(
            Running.Name + "_" + Running.Version + "_neutral__local");

        public PackageId Id { get; }

        public Task<PackageUpdateAvailabilityResult> CheckUpdateAvailabilityAsync()
        {
            return Task.Run(() =>
            {
                string uri = Environment.GetEnvironmentVariable("APPINSTALLER_URI");
                if (string.IsNullOrEmpty(uri))
                    return new PackageUpdateAvailabilityResult(PackageUpdateAvailability.NoUpdates);
                try
                {
                    Version offered = Version.Parse((string)XDocument.Load(uri).Root.Attribute("Version"));
                    return new PackageUpdateAvailabilityResult(offered > Running.Version
                        ? PackageUpdateAvailability.Available
                        : PackageUpdateAvailability.NoUpdates);
                }
                catch (Exception)
                {
                    // 読めないファイルは Windows と同じく Error
                    return new PackageUpdateAvailabilityResult(PackageUpdateAvailability.Error);
                }
            });
        }
    }
}

namespace Windows.Management.Deployment
{
    public enum AddPackageByAppInstallerOptions
    {
        ForceTargetAppShutdown = 64
    }

    public sealed class PackageVolume
    {
    }

    public sealed class PackageManager
    {
        public Package FindPackageForUser(string userSecurityId, string packageFullName)
        {
            return packageFullName == Package.Current.Id.FullName ? Package.Current : null;
        }

        public PackageVolume GetDefaultPackageVolume()
        {
            return new PackageVolume();
        }

        public Task AddPackageByAppInstallerFileAsync(Uri appInstallerFileUri, AddPackageByAppInstallerOptions options, PackageVolume targetVolume)
        {
            Console.WriteLine("[appinstaller] install from " + appInstallerFileUri + " with " + options);
            return Task.CompletedTask;
        }
    }
}
