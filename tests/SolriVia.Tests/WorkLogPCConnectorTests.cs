using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Xunit;

namespace SolriVia.Tests
{
    public class WorkLogPCConnectorTests : AppTest
    {
        private readonly WorkLogPCConnector app;

        // ウィンドウマネージャーの無い Xvfb では Activate で入力フォーカスが移らないので、X に直接頼む
        [DllImport("libX11")]
        private static extern IntPtr XOpenDisplay(string name);
        [DllImport("libX11")]
        private static extern int XSetInputFocus(IntPtr display, IntPtr window, int revertTo, IntPtr time);
        [DllImport("libX11")]
        private static extern int XSync(IntPtr display, bool discard);

        public WorkLogPCConnectorTests()
        {
            app = new WorkLogPCConnector();
        }

        public override void Dispose()
        {
            app.sampleTimer.Stop();
            app.postTimer.Stop();
            app.notifyIcon.Dispose();
            base.Dispose();
        }

        private void Click(string text)
        {
            app.notifyIcon.ContextMenuStrip.Items.Cast<ToolStripItem>().Single(i => i.Text == text).PerformClick();
        }

        [Fact]
        public void StartSignedInChecksTheAccountAndSamplesTheForegroundWindow()
        {
            WaitFor(() => server.Requests.Any(r => r.Path == new Uri(Properties.Settings.Default.ChexkB2CURL).AbsolutePath));

            using (Form window = new Form { Text = "作業ウィンドウ" })
            {
                window.Show();
                IntPtr display = XOpenDisplay(null);
                XSetInputFocus(display, window.Handle, 1, IntPtr.Zero);
                XSync(display, false);
                WaitFor(() => Constants.SendData.Any(row => row[0] == "作業ウィンドウ"));
            }
            string[] sample = Constants.SendData.Last(row => row[0] == "作業ウィンドウ");
            Assert.True(DateTime.TryParseExact(sample[1], "yyyy/MM/dd HH:mm:ss", null, System.Globalization.DateTimeStyles.None, out _));
            Assert.Equal(Environment.MachineName, sample[2]);
            Assert.Equal(Process.GetCurrentProcess().ProcessName, sample[3]);
        }

        [Fact]
        public void PauseStopsAndResumeRestartsRecording()
        {
            Click("一時停止");
            Assert.False(app.sampleTimer.Enabled || app.postTimer.Enabled);
            Click("再開");
            Assert.True(app.sampleTimer.Enabled && app.postTimer.Enabled);
        }

        [Fact]
        public void ExitKeepsUnsentRowsInBeforePost()
        {
            Constants.SendData.Add(new[] { "A", "2026/12/18 09:00:00", "pc", "app" });
            // 終了はメッセージループ (Application.Run) の中で押され、ループを終わらせる
            EventHandler exit = null;
            exit = (sender, e) =>
            {
                Application.Idle -= exit;
                Click("終了");
            };
            Application.Idle += exit;
            Application.Run();
            Assert.Contains("\"windowTitle\":\"A\"", File.ReadAllText(Files(Constants.BeforePostPath).Single()));
            Assert.False(app.notifyIcon.Visible);
        }
    }
}
