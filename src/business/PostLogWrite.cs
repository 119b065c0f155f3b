using System;
using System.IO;
using System.Linq;

namespace SolriVia.business
{
    internal class PostLogWrite
    {
        public static void WriteLog(string jsonPostData)
        {
            // LOG
            try
            {
                // ログファイル名はシステム時刻+一意の値+「.json」（同じ秒のファイルを上書きしない）
                DateTime sysTime = DateTime.Now;
                string fileName = sysTime.ToString("yyyyMMdd_HHmmss") + "_" + Guid.NewGuid().ToString("N") + ".json";

                string outPutPath = Path.Combine(Constants.BaseFilePath, Constants.logs, Constants.PostLogPath);

                if (!Directory.Exists(outPutPath))
                {
                    Directory.CreateDirectory(outPutPath);
                }

                // Jsonファイル
                File.WriteAllText(Path.Combine(outPutPath, fileName), jsonPostData);

                // 期間を過ぎたlogファイルを削除
                var directory = new DirectoryInfo(outPutPath);

                var logFiles = directory.GetFiles("*.log").Where(fi => fi.CreationTime <= DateTime.Now.AddMinutes(Properties.Settings.Default.LOGFILE_PERIOD * -1)).ToList();

                foreach (var fileInfo in logFiles)
                {
                    File.Delete(fileInfo.FullName);
                }

                // log削除
                var files = directory.GetFiles("*.json").Where(fi => fi.CreationTime < DateTime.Today).ToList();

                foreach (var fileInfo in files)
                {
                    File.Delete(fileInfo.FullName);
                }
            }
            catch (Exception ex)
            {
                string exceptionMessage = "Post HttpRequestException Message:" + ex.Message + " StackTrace:" + ex.StackTrace;
                Constants.logger.Error(exceptionMessage);
            }
        }
    }
}
