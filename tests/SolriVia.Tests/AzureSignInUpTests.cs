using Newtonsoft.Json.Linq;
using SolriVia.business;
using SolriVia.common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace SolriVia.Tests
{
    public class AzureSignInUpTests : AppTest
    {
        private readonly List<string> titles = new List<string>();

        public AzureSignInUpTests()
        {
            Properties.Settings.Default.Token = "";
            Properties.Settings.Default.signinstate = false;
        }

        /// <summary>サインイン画面が開くたびに、順にボタンを押す ("閉じる" は画面を閉じる)</summary>
        private void Answer(params string[] buttons)
        {
            Queue<string> queue = new Queue<string>(buttons);
            Form answered = null;
            EventHandler idle = null;
            idle = (sender, e) =>
            {
                Form form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible);
                if (form == null || form == answered)
                    return;
                answered = form;
                titles.Add(form.Text);
                form.Controls.OfType<TextBox>().Single().Text = "taro";
                string button = queue.Dequeue();
                if (queue.Count == 0)
                    Application.Idle -= idle;
                if (button == "閉じる")
                    form.Close();
                else
                    form.Controls.OfType<Button>().Single(b => b.Text == button).PerformClick();
            };
            Application.Idle += idle;
        }

        private static string TokenName(string token)
        {
            string payload = token.Split('.')[1];
            return (string)JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(payload.Replace('-', '+').Replace('_', '/') + new string('=', (4 - payload.Length % 4) % 4))))["name"];
        }

        private void AssertSignedIn()
        {
            Assert.True(Properties.Settings.Default.signinstate);
            Assert.Equal("taro", TokenName(Properties.Settings.Default.Token));
            Constants.localUserSetting.setLocalUserSetting();
            Assert.Equal(Properties.Settings.Default.Token, Constants.localUserSetting.appSettings.accessToken);
        }

        [Fact]
        public void SignInKeepsTokenAndCancelShowsTheWindowAgain()
        {
            Answer("キャンセル", "OK");
            new AzureSignInUp().SignInSignUp().Wait();
            AssertSignedIn();
            Assert.Contains("ログインをキャンセルしました。", output.ToString());
            Assert.Contains("ログインしました", output.ToString());
        }

        [Fact]
        public void ForgottenPasswordRunsResetThenSignInAgain()
        {
            Answer("パスワードを忘れた場合", "OK", "OK");
            new AzureSignInUp().SignInSignUp().Wait();
            Assert.Equal(new[] { AzureSetting.PolicySignUpSignIn, AzureSetting.PolicyResetPassword, AzureSetting.PolicySignUpSignIn }, titles);
            AssertSignedIn();
        }

        [Fact]
        public void ClosedWindowSignsOut()
        {
            Properties.Settings.Default.Token = "old";
            Properties.Settings.Default.signinstate = true;
            Answer("閉じる");
            new AzureSignInUp().SignInSignUp().Wait();
            Assert.False(Properties.Settings.Default.signinstate);
            Assert.Equal("", Properties.Settings.Default.Token);
            Assert.Contains("ログインに失敗しました。", output.ToString());
        }

        [Fact]
        public void SignOutRemovesCachedAccountsAndToken()
        {
            Answer("OK");
            new AzureSignInUp().SignInSignUp().Wait();
            Assert.Single(AzureSetting.PublicClientApp.GetAccountsAsync().Result);
            Assert.True(File.Exists(Constants.CacheFilePath));

            new AzureSignInUp().SignOut().Wait();
            Assert.Empty(AzureSetting.PublicClientApp.GetAccountsAsync().Result);
            Assert.Equal("", Properties.Settings.Default.Token);
            Assert.False(Properties.Settings.Default.signinstate);
            Assert.Contains("ログアウトしました。", output.ToString());
        }
    }
}
