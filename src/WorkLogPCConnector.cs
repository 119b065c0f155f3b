using SolriVia.business;
using SolriVia.common;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Windows.ApplicationModel;
using Windows.Management.Deployment;

namespace SolriVia
{
    /// <summary>
    /// 常駐処理：タスクトレイのメニュー、前面ウィンドウの記録、定期送信
    /// </summary>
    class WorkLogPCConnector
    {
        [DllImport("user32.dll")]
        internal static extern IntPtr GetForegroundWindow();
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        internal static extern int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);
        [DllImport("user32.dll")]
        internal static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint lpdwProcessId);

        internal readonly NotifyIcon notifyIcon = new NotifyIcon();
        internal readonly Timer sampleTimer = new Timer { Interval = 1000 };
        internal readonly Timer postTimer = new Timer { Interval = 60 * 1000 };
        private readonly HttpApiClient httpApiClient = new HttpApiClient();
        private readonly AzureSignInUp azureSignInUp = new AzureSignInUp();

        public WorkLogPCConnector()
        {
            Constants.logger.Info(Constants.Processing_Start);

            // 最新性チェック
            Constants.logger.Info(Constants.UpdChecking_Start);
            new MsixPackageUpd().CheckForAppInstallerUpdatesAndLaunchAsync(Package.Current.Id.FullName, new PackageManager().GetDefaultPackageVolume());
            Constants.logger.Info(Constants.UpdChecking_End);

            // タスクトレイ
            ContextMenuStrip menu = new ContextMenuStrip();
            menu.Items.Add("サインイン", null, SignIn);
            menu.Items.Add("サインアウト", null, SignOut);
            menu.Items.Add("一時停止", null, Pause);
            menu.Items.Add("再開", null, ReStart);
            menu.Items.Add("終了", null, Exit);
            notifyIcon.Text = "WorkLog PC Connector";
            notifyIcon.Icon = SystemIcons.Application;
            notifyIcon.ContextMenuStrip = menu;
            notifyIcon.Visible = true;

            // サインイン済み：アカウント確認、失敗データ・前回終了時のデータの送信
            if (Properties.Settings.Default.signinstate)
            {
                httpApiClient.CheckB2CUser();
                ErrDataSend.DataSendOld();
                ErrDataSend.DataSend();
                _ = httpApiClient.PostForFileAsync();
            }

            sampleTimer.Tick += Sampling;
            postTimer.Tick += httpApiClient.Post;
            SystemEvents.SessionEnding += httpApiClient.SessionEndPost;
            sampleTimer.Start();
            postTimer.Start();
        }

        // 前面ウィンドウを 1 行記録：タイトル, 時刻, マシン名, アプリ名
        private void Sampling(object sender, EventArgs e)
        {
            if (!Properties.Settings.Default.signinstate)
                return;

            try
            {
                IntPtr hWnd = GetForegroundWindow();
                StringBuilder title = new StringBuilder(256);
                GetWindowText(hWnd, title, title.Capacity);
                GetWindowThreadProcessId(hWnd, out uint processId);
                string appName = Process.GetProcessById((int)processId).ProcessName;

                Constants.SendData.Add(new string[] { title.ToString(), DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), Constants.localUserSetting.userProfile.machineName, appName });
            }
            catch (Exception ex)
            {
                Constants.logger.Error("Sampling Exception Message:" + ex.Message + " StackTrace:" + ex.StackTrace);
            }
        }

        private async void SignIn(object sender, EventArgs e)
        {
            await azureSignInUp.SignInSignUp();
        }

        private async void SignOut(object sender, EventArgs e)
        {
            try
            {
                await azureSignInUp.SignOut();
            }
            catch (Exception ex)
            {
                Constants.logger.Error("SignOut Exception Message:" + ex.Message + " StackTrace:" + ex.StackTrace);
            }
        }

        private void Pause(object sender, EventArgs e)
        {
            Constants.logger.Info(Constants.Processing_Pouse);
            sampleTimer.Stop();
            postTimer.Stop();
        }

        private void ReStart(object sender, EventArgs e)
        {
            Constants.logger.Info(Constants.Processing_ReStart);
            sampleTimer.Start();
            postTimer.Start();
        }

        // 未送信のデータは logs/BeforePost に残し、次回起動時に送信する
        private void Exit(object sender, EventArgs e)
        {
            Constants.logger.Info(Constants.Processing_Exit);
            new CreateSendData().CreateData();
            notifyIcon.Visible = false;
            Application.Exit();
        }
    }
}
