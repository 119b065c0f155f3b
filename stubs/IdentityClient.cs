/*
 * 代替 (stand-in): Azure AD B2C のサインインサービスとそのクライアント (Microsoft.Identity.Client)。
 * ExecuteAsync は呼び出したスレッドで小さなモーダルのサインイン画面を出す (タイトルは権限のポリシー名)。
 *   OK (ユーザー名の入力後): 入力したユーザー名・ポリシー・時刻 (exp 付き) から署名なしの JWT 形式の IdToken を作り、
 *                            アカウントをキャッシュに加える
 *   キャンセル             : AADB2C90091 を含む MsalServiceException
 *   パスワードを忘れた場合 : AADB2C90118 を含む MsalServiceException
 *   画面を閉じる           : MsalClientException "authentication_canceled"
 * キャッシュは読み書きのたびに BeforeAccess / AfterAccess を呼ぶ (HasStateChanged はアカウントが変わったときだけ true)。
 * プロジェクトが呼ぶメンバーだけを持つ。
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Microsoft.Identity.Client
{
    public interface IAccount
    {
        string Username { get; }
    }

    public interface ITokenCacheSerializer
    {
        byte[] SerializeMsalV3();
        void DeserializeMsalV3(byte[] msalV3State, bool shouldClearExistingCache = false);
    }

    public delegate void TokenCacheCallback(TokenCacheNotificationArgs args);

    public interface ITokenCache
    {
        void SetBeforeAccess(TokenCacheCallback beforeAccess);
        void SetAfterAccess(TokenCacheCallback afterAccess);
    }

    public sealed class TokenCacheNotificationArgs
    {
        internal TokenCacheNotificationArgs(ITokenCacheSerializer tokenCache, bool hasStateChanged)
        {
            TokenCache = tokenCache;
            HasStateChanged = hasStateChanged;
        }

        public ITokenCacheSerializer TokenCache { get; }
        public bool HasStateChanged { get; }
    }

    public interface IPublicClientApplication
    {
        ITokenCache UserTokenCache { get; }
        AcquireTokenInteractiveParameterBuilder AcquireTokenInteractive(IEnumerable<string> scopes);
        Task<IEnumerable<IAccount>> GetAccountsAsync();
        Task RemoveAsync(IAccount account);
    }

    public struct Prompt
    {
        public static readonly Prompt SelectAccount = new Prompt();
    }

    public class AuthenticationResult
    {
        internal AuthenticationResult(string idToken)
        {
            IdToken = idToken;
        }

        public string IdToken { get; }
    }

    public class MsalException : Exception
    {
        public MsalException(string errorCode, string errorMessage) : base(errorMessage)
        {
            ErrorCode = errorCode;
        }

        public string ErrorCode { get; }
    }

    public class MsalServiceException : MsalException
    {
        public MsalServiceException(string errorCode, string errorMessage) : base(errorCode, errorMessage)
        {
        }
    }

    public class MsalClientException : MsalException
    {
        public MsalClientException(string errorCode, string errorMessage) : base(errorCode, errorMessage)
        {
        }
    }

    public sealed class PublicClientApplicationBuilder
    {
        private string authority;

        private PublicClientApplicationBuilder()
        {
        }

        public static PublicClientApplicationBuilder Create(string clientId)
        {
            return new PublicClientApplicationBuilder();
        }

        public PublicClientApplicationBuilder WithB2CAuthority(string authorityUri)
        {
            authority = authorityUri;
            return this;
        }

        public PublicClientApplicationBuilder WithRedirectUri(string redirectUri)
        {
            return this;
        }

        public IPublicClientApplication Build()
        {
            return new PublicClientApplication(authority);
        }
    }

    public sealed class AcquireTokenInteractiveParameterBuilder
    {
        private readonly PublicClientApplication application;
        private string authority;

        internal AcquireTokenInteractiveParameterBuilder(PublicClientApplication application, string authority)
        {
            this.application = application;
            this.authority = authority;
        }

        public AcquireTokenInteractiveParameterBuilder WithPrompt(Prompt prompt)
        {
            return this;
        }

        public AcquireTokenInteractiveParameterBuilder WithB2CAuthority(string authorityUri)
        {
            authority = authorityUri;
            return this;
        }

        public Task<AuthenticationResult> ExecuteAsync()
        {
            try
            {
                return Task.FromResult(application.SignIn(authority));
            }
            catch (Exception ex)
            {
                return Task.FromException<AuthenticationResult>(ex);
            }
        }
    }

    internal sealed class Account : IAccount
    {
        public Account(string username)
        {
            Username = username;
        }

        public string Username { get; }
    }

    internal sealed class TokenCache : ITokenCache, ITokenCacheSerializer
    {
        private List<string> usernames = new List<string>();
        private TokenCacheCallback beforeAccess;
        private TokenCacheCallback afterAccess;

        public void SetBeforeAccess(TokenCacheCallback beforeAccess)
        {
            this.beforeAccess = beforeAccess;
        }

        public void SetAfterAccess(TokenCacheCallback afterAccess)
        {
            this.afterAccess = afterAccess;
        }

        public byte[] SerializeMsalV3()
        {
            return Encoding.UTF8.GetBytes(string.Join("\n", usernames));
        }

        public void DeserializeMsalV3(byte[] msalV3State, bool shouldClearExistingCache = false)
        {
            usernames = msalV3State == null || msalV3State.Length == 0
                ? new List<string>()
                : Encoding.UTF8.GetString(msalV3State).Split('\n').ToList();
        }

        // change がアカウントの一覧を変えたら true を返す
        internal List<string> Access(Func<List<string>, bool> change)
        {
            beforeAccess?.Invoke(new TokenCacheNotificationArgs(this, false));
            bool changed = change(usernames);
            afterAccess?.Invoke(new TokenCacheNotificationArgs(this, changed));
            return usernames.ToList();
        }
    }

    internal sealed class PublicClientApplication : IPublicClientApplication
    {
        private readonly string authority;
        private readonly TokenCache cache = new TokenCache();

        public PublicClientApplication(string authority)
        {
            this.authority = authority;
        }

        public ITokenCache UserTokenCache => cache;

        public AcquireTokenInteractiveParameterBuilder AcquireTokenInteractive(IEnumerable<string> scopes)
        {
            return new AcquireTokenInteractiveParameterBuilder(this, authority);
        }

        public Task<IEnumerable<IAccount>> GetAccountsAsync()
        {
            return Task.FromResult(cache.Access(names => false).Select(name => (IAccount)new Account(name)));
        }

        public Task RemoveAsync(IAccount account)
        {
            cache.Access(names => names.Remove(account.Username));
            return Task.CompletedTask;
        }

        internal AuthenticationResult SignIn(string authorityUri)
        {
            string policy = authorityUri.TrimEnd('/').Split('/').Last();
            string username;
            using (SignInForm form = new SignInForm(policy))
            {
                switch (form.ShowDialog())
                {
                    case DialogResult.OK:
                        username = form.Username;
                        break;
                    case DialogResult.Abort:
                        throw new MsalServiceException("access_denied", "AADB2C90091: The user has cancelled entering self-asserted information.");
                    case DialogResult.Retry:
                        throw new MsalServiceException("access_denied", "AADB2C90118: The user has forgotten their password.");
                    default:
                        throw new MsalClientException("authentication_canceled", "User canceled authentication.");
                }
            }

            cache.Access(names =>
            {
                if (names.Contains(username))
                    return false;
                names.Add(username);
                return true;
            });

            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            string header = JsonConvert.SerializeObject(new Dictionary<string, object> { { "alg", "none" }, { "typ", "JWT" } });
            string payload = JsonConvert.SerializeObject(new Dictionary<string, object>
            {
                { "name", username }, { "tfp", policy }, { "iat", now }, { "exp", now + 24 * 60 * 60 }
            });
            return new AuthenticationResult(Base64Url(header) + "." + Base64Url(payload) + ".");
        }

        private static string Base64Url(string json)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(json)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }
    }

    internal sealed class SignInForm : Form
    {
        private readonly TextBox usernameBox = new TextBox { Left = 12, Top = 32, Width = 296 };

        public SignInForm(string policy)
        {
            Text = policy;
            ClientSize = new System.Drawing.Size(320, 110);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;

            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Left = 12, Top = 70, Width = 70 };
            Button cancel = new Button { Text = "キャンセル", DialogResult = DialogResult.Abort, Left = 88, Top = 70, Width = 80 };
            Button forgot = new Button { Text = "パスワードを忘れた場合", DialogResult = DialogResult.Retry, Left = 174, Top = 70, Width = 134 };
            Controls.Add(new Label { Text = "ユーザー名", Left = 12, Top = 10, Width = 296 });
            Controls.AddRange(new Control[] { usernameBox, ok, cancel, forgot });
            AcceptButton = ok;
            ok.Enabled = false;
            usernameBox.TextChanged += (sender, e) => ok.Enabled = usernameBox.Text.Trim().Length > 0;
        }

        public string Username => usernameBox.Text;
    }
}
