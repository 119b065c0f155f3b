/*
 * Prepares the local data folder at startup, then loads or creates the user settings file. It
 * copies the stored token into application settings, so the sign-in state survives restarts. A
 * stored token marks the user signed in, and an empty one marks them signed out.
 */
using SolriVia.model;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace SolriVia.common
{
    class ConfigSetUp
    {
        public static void initialize()
        {
            debugMode();
            initLocalUserFile();
        }

        /// <summary>
        /// Calls to this method are removed by the compiler unless DEBUG is defined. When it runs,
        /// it replaces the installer root and post URL with their development values and persists
        /// them.
        /// </summary>
        [Conditional("DEBUG")]
        static void debugMode()
        {
            // 前バージョンの設定の引き継ぎは、値を設定する前に行う
            Properties.Settings.Default.Upgrade();
            Properties.Settings.Default.INSTALLER_ROOT = Properties.Settings.Default.INSTALLER_ROOT_DEV;
            Properties.Settings.Default.PostURL = Properties.Settings.Default.PostDevURL;
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// The directory is created before anything else in this method touches files.
        /// </summary>
        static void initLocalUserFile()
        {
            // アプリケーションデータパス：C\Users\<user-name>\AppData\Local にディレクトリが存在しない場合は作成
            if (!Directory.Exists(Constants.BaseFilePath))
            {
                Directory.CreateDirectory(Constants.BaseFilePath);
            }

            // 初回起動時 インストーラの設定ファイルを読み込む
            if (Properties.Settings.Default.FIRST_RUN_FLG && File.Exists(Constants.InstallerFilePath))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(LocalUserSettingModel));
                using (StreamReader sr = new StreamReader(Constants.InstallerFilePath, Encoding.UTF8))
                {
                    LocalUserSettingModel info = (LocalUserSettingModel)serializer.Deserialize(sr);
                    Constants.localUserSetting = info;
                }
            }

            // userSetting.xml あるとき　→　localUserSetting.xml がある　→　内容を取得しサインイン状態　を確認する
            if (File.Exists(Constants.LocalUserSettingPath))
            {
                // This loads the file and replaces Constants.localUserSetting, so the token check
                // below sees the stored values.
                Constants.localUserSetting.setLocalUserSetting();
                // 前バージョンの設定の引き継ぎは、サインイン状態とトークンを設定する前に行う
                Properties.Settings.Default.Upgrade();
                // A null or empty token is treated as signed out. Otherwise the token is copied to
                // Settings.Token and the user is marked signed in.
                if (string.IsNullOrEmpty(Constants.localUserSetting.appSettings.accessToken))
                {
                    Properties.Settings.Default.signinstate = false;
                }
                else
                {
                    Properties.Settings.Default.signinstate = true;
                    Properties.Settings.Default.Token = Constants.localUserSetting.appSettings.accessToken;
                }
                // Save persists the flag and token so they are still there the next time the
                // program starts.
                Properties.Settings.Default.Save();
            }
            // userSetting.xml 無いとき → local デフォルトでファイル作成
            else
            {
                // Whatever Constants.localUserSetting holds at this point, normally its defaults,
                // is written out as the new file.
                Constants.localUserSetting.updLocalUserSetting();
            }
        }
    }
}
