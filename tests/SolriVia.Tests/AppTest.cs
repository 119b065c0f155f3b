using SolriVia.common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SolriVia.Tests
{
    /// <summary>
    /// テストの共通部分：データは一時フォルダ (XDG_DATA_HOME / XDG_CONFIG_HOME) に置き、テストごとに空にする
    /// </summary>
    public abstract class AppTest : IDisposable
    {
        static AppTest()
        {
            string home = Path.Combine(Path.GetTempPath(), "SolriVia.Tests." + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(home, "data"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(home, "config"));
        }

        protected readonly StubServer server = new StubServer();

        /// <summary>標準出力 (トーストと App Installer の代替が書く)</summary>
        protected readonly StringWriter output = new StringWriter();

        protected AppTest()
        {
            Reset();
            Console.SetOut(output);
        }

        // Constants の静的な値 (BaseFilePath) は、これを JIT するときに決まるので、環境変数を設定した後で呼ぶ
        private void Reset()
        {
            // アプリケーションログ (logs/*.log) は Logger が開いたままなので残す
            Directory.CreateDirectory(Constants.BaseFilePath);
            foreach (string name in new[] { Constants.BeforePostPath, Constants.PostLogPath, Constants.PostErrPath })
            {
                if (Directory.Exists(LogsDir(name)))
                    Directory.Delete(LogsDir(name), true);
            }
            foreach (string file in Directory.GetFiles(Constants.BaseFilePath))
                File.Delete(file);
            Constants.SendData.Clear();
            Constants.localUserSetting = new model.LocalUserSettingModel();
            Properties.Settings.Default.Reset();
            Properties.Settings.Default.PostURL = server.Url + "post";
            Properties.Settings.Default["ChexkB2CURL"] = server.Url + "check";
            Properties.Settings.Default.Token = "token-1";
            Properties.Settings.Default.signinstate = true;
        }

        public virtual void Dispose()
        {
            server.Dispose();
        }

        protected static string LogsDir(string name)
        {
            return Path.Combine(Constants.BaseFilePath, Constants.logs, name);
        }

        protected static string[] Files(string name, string pattern = "*.json")
        {
            return Directory.Exists(LogsDir(name)) ? Directory.GetFiles(LogsDir(name), pattern) : new string[0];
        }

        /// <summary>UI スレッドのメッセージを回しながら条件を待つ</summary>
        protected static void WaitFor(Func<bool> condition, int milliseconds = 5000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (!condition() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            Assert.True(condition());
        }
    }

    /// <summary>
    /// テスト用の WorkLog サーバー：受けた要求を記録し、Status と Body で答える
    /// </summary>
    public sealed class StubServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        public readonly List<(string Path, string Authorization, string Body)> Requests = new List<(string, string, string)>();
        public int Status = 200;
        public string Body = "{\"code\":\"0\"}";
        public string Url { get; }

        public StubServer()
        {
            int port = new Random().Next(20000, 40000);
            Url = "http://localhost:" + port + "/";
            listener.Prefixes.Add(Url);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            try
            {
                while (true)
                {
                    HttpListenerContext context = listener.GetContext();
                    using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    {
                        lock (Requests)
                            Requests.Add((context.Request.Url.AbsolutePath, context.Request.Headers["Authorization"], reader.ReadToEnd()));
                    }
                    byte[] body = Encoding.UTF8.GetBytes(Body);
                    context.Response.StatusCode = Status;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            }
            catch (Exception)
            {
                // 停止
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
