/*
 * Runs interactive sign-in and sign-out against the shared client. ChangeSigninState records each
 * outcome in both the XML settings file and the application settings. The user sees a toast for
 * every result. Identity-service failures are routed by error codes found in the exception
 * message: password reset, cancellation, or plain failure. Unexpected errors are logged.
 */
using SolriVia.common;
using Microsoft.Identity.Client;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace SolriVia.business
{
    class AzureSignInUp
    {
        public async Task SignInSignUp()
        {
            Nortification msg = new Nortification();
            AuthenticationResult authResult = null;
            IPublicClientApplication app = AzureSetting.PublicClientApp;
            try
            {
                // The interactive call is waited on synchronously. GetResult rethrows the original
                // exception, not an AggregateException, so the MsalException handler below can
                // catch it.
                authResult = app.AcquireTokenInteractive(AzureSetting.ApiScopes).ExecuteAsync().GetAwaiter().GetResult();
                // The ID token from the result is what gets stored as the access token.
                ChangeSigninState(true, authResult.IdToken);
                msg.InfoToast("ログインしました");
            }
            catch (MsalException ex)
            {
                try
                {
                    // For this code, the user is sent through the password-reset policy, and
                    // sign-in then starts again.
                    if (ex.Message.Contains("AADB2C90118"))
                    {
                        authResult = await app.AcquireTokenInteractive(AzureSetting.ApiScopes)
                        .WithPrompt(Microsoft.Identity.Client.Prompt.SelectAccount)
                        .WithB2CAuthority(AzureSetting.AuthorityResetPassword)
                        .ExecuteAsync();
                        // This restart is not awaited, so the current call returns before the new
                        // sign-in finishes.
                        SignInSignUp();
                    }
                    else if (ex.Message.Contains("AADB2C90091"))
                    {
                        // A cancelled login shows a toast and then opens the sign-in window again.
                        msg.InfoToast("ログインをキャンセルしました。");
                        SignInSignUp();
                    }
                    else
                    {
                        ChangeSigninState(false, string.Empty);
                        msg.InfoToast("ログインに失敗しました。");
                    }
                }
                catch (Exception innerEx)
                {
                    // If the reset flow or the restart throws, the user is recorded as signed out
                    // and the error is logged.
                    ChangeSigninState(false, string.Empty);
                    msg.InfoToast("ログインに失敗しました。");
                    string innerMessage = "SignInSignUp Exception Message:" + innerEx.Message + " StackTrace:" + innerEx.StackTrace;
                    Constants.logger.Error(innerMessage);
                }
            }
            catch (Exception ex)
            {
                // Failures that are not identity-service errors are logged, but the stored sign-in
                // state is left unchanged.
                msg.InfoToast("ログインに失敗しました。");
                string message = "SignInSignUp Exception Message:" + ex.Message + " StackTrace:" + ex.StackTrace;
                Constants.logger.Error(message);
            }
        }

        public async Task SignOut()
        {
            Nortification msg = new Nortification();
            // This runs outside the try, so a failure while listing accounts reaches the caller
            // instead of being toasted.
            var accounts = await AzureSetting.PublicClientApp.GetAccountsAsync();
            try
            {
                // Accounts are removed one at a time, and the list is fetched again after each
                // removal until it is empty.
                while (accounts.Any())
                {
                    await AzureSetting.PublicClientApp.RemoveAsync(accounts.FirstOrDefault());
                    accounts = await AzureSetting.PublicClientApp.GetAccountsAsync();
                }
                ChangeSigninState(false, string.Empty);
                msg.InfoToast("ログアウトしました。");
            }
            catch (Exception ex)
            {
                msg.InfoToast("ログアウトに失敗しました。");
                string message = "SignOut Exception Message:" + ex.Message + " StackTrace:" + ex.StackTrace;
                Constants.logger.Error(message);
            }
        }


        /// <summary>
        /// The XML file is written before the application settings. On failure, the two stores can
        /// differ until the next successful call.
        /// </summary>
        static void ChangeSigninState(bool flg, string token)
        {
            // 前バージョンの設定の引き継ぎは、値を設定する前に行う（後に行うと今設定した値が前バージョンの値に戻る）
            Properties.Settings.Default.Upgrade();
            Constants.localUserSetting.appSettings.accessToken = token;
            Constants.localUserSetting.updLocalUserSetting();
            Properties.Settings.Default.Token = token;
            Properties.Settings.Default.signinstate = flg;
            Properties.Settings.Default.Save();
        }
    }
}
