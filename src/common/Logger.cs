/*
 * アプリケーションログ。logs フォルダの日付ごとのファイルに時刻付きの INFO / ERROR 行を書き込む。
 * 書き込みはバッファされ、Flush (終了時) でファイルに出力される。
 */
using System;
using System.IO;
using System.Text;

namespace SolriVia.common
{
    class Logger
    {
        private static readonly Logger instance = new Logger();
        private readonly object writeLock = new object();
        private StreamWriter writer;

        private Logger()
        {
        }

        public static Logger GetInstance()
        {
            return instance;
        }

        public void Info(string message)
        {
            Write("INFO", message);
        }

        public void Error(string message)
        {
            Write("ERROR", message);
        }

        public void Flush()
        {
            lock (writeLock)
            {
                writer?.Flush();
            }
        }

        private void Write(string level, string message)
        {
            try
            {
                lock (writeLock)
                {
                    if (writer == null)
                    {
                        string logPath = Path.Combine(Constants.BaseFilePath, Constants.logs);
                        Directory.CreateDirectory(logPath);
                        writer = new StreamWriter(Path.Combine(logPath, DateTime.Now.ToString("yyyyMMdd") + ".log"), true, Encoding.UTF8);
                    }
                    writer.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + " [" + level + "] " + message);
                }
            }
            catch (Exception)
            {
                // ログ出力の失敗で処理を止めない
            }
        }
    }
}
