/*
 * Holds the app's shared static state and settings: version and name read from the executing
 * assembly, the lists of rows to send and rows that failed, folder names, the token, log banner
 * strings, and file paths under the user's local application data folder. The paths build on each
 * other through static field initializers, so their textual order matters. The shared logger, user
 * settings model and restart flag live here too, and any code in the app can read or replace them.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using SolriVia.common;
using SolriVia.model;

namespace SolriVia
{
    /// <summary>
    /// 定数クラス
    /// </summary>
    class Constants
    {

        /// <summary>
        /// App version
        /// </summary>
        public static readonly string version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();

        /// <summary>
        /// 取得するデータを格納するプロパティ
        /// </summary>
        public static List<string[]> SendData { get; set; } = new List<string[]>();

        /// <summary>
        /// エラー時のデータを格納し、再送信を防ぐ
        /// </summary>
        public static List<string[]> ErrorSendData { get; set; } = new List<string[]>();


        public const string BeforePostPath = @"BeforePost";

        public const string PostLogPath = @"Send";

        public const string PostErrPath = @"Err";

        /// <summary>
        /// Also used by PostDataModel as the dictionary key under which a row's LogsModel is
        /// posted.
        /// </summary>
        public const string logs = @"logs";

        /// <summary>
        /// Stays null until some caller assigns it, since auto-properties of type string default to
        /// null.
        /// </summary>
        public static string Token { get; set; }

        /// <summary>
        /// Banner strings that frame log sections; Start and End lines come in pairs.
        /// </summary>
        public const string UpdChecking_Start = "------ 最新性Check開始 ------";
        public const string UpdChecking_End = "------ 最新性Check終了 ------";
        
        public const string Processing_Start = "------ 処理開始 ------";

        public const string Processing_Pouse = "------ 一時停止 ------";
        public const string Processing_ReStart = "------ 再開 ------";

        public const string Processing_Exit = "------ 処理終了 ------";

        public const string Processing_Error = "------ エラー ------";

        public const string AesIV = "YOUR_AES_IV_HERE";

        public const string AesKey = "AES_KEY_16_CHARS";

        /// <summary>
        /// Must stay above BaseFilePath, because static initializers run in textual order and
        /// BaseFilePath would otherwise combine with a null AppName, making Path.Combine throw.
        /// </summary>
        public static readonly string AppName = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;

        /// <summary>
        /// Resolves to the local application data folder plus the assembly name, so each assembly
        /// name gets its own folder.
        /// </summary>
        public static readonly string BaseFilePath = System.IO.Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), AppName);

        /// <summary>
        /// Fixed folder name that does not depend on AppName, so both app builds share it.
        /// </summary>
        public static readonly string InstallerBaseFilePath = System.IO.Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ArkInstaller");

        /// <summary>
        /// Same file name as LocalUserSettingPath but in the installer folder, so the two paths
        /// differ only by base folder.
        /// </summary>
        public static readonly string InstallerFilePath = System.IO.Path.Combine(InstallerBaseFilePath, @"LocalUserSetting.xml");

        public static readonly string LocalUserInfoFilePath = System.IO.Path.Combine(BaseFilePath, @"user.txt");

        public static readonly string LocalUserSettingPath = System.IO.Path.Combine(BaseFilePath, @"LocalUserSetting.xml");

        public static LocalUserSettingModel localUserSetting = new LocalUserSettingModel();

        public static readonly string CacheFilePath = System.IO.Path.Combine(BaseFilePath, @"msalcache.bin");

        /// <summary>
        /// Captured once during type initialization from Logger.GetInstance.
        /// </summary>
        public static Logger logger = Logger.GetInstance();

        public static bool restarting = false;
    }
}
