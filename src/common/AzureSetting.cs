/*
 * Holds the identity-service settings and builds the single public client application shared by
 * sign-in and sign-out. The static constructor runs once, before the first use of any member. It
 * builds the client with the sign-in authority and redirect URI, then binds the client's token
 * cache to encrypted file storage.
 */
using Microsoft.Identity.Client;

namespace SolriVia.common
{
    class AzureSetting
    {
        //リソースプロバイダのAADテナント名
        private static readonly string Tenant = "sampletenant.onmicrosoft.example";
        //リソースプロバイダのテナントホスト名
        private static readonly string AzureAdB2CHostname = "sampletenant.b2clogin.example";
        //AADアプリケーションのClientId
        private static readonly string ClientId = "00000000-0000-0000-0000-000000000000";
        //アプリケーションのリダイレクトURI
        private static readonly string RedirectUri = "https://" + AzureAdB2CHostname + "/oauth2/nativeclient";

        //サインイン、サインアップポリシー
        public static string PolicySignUpSignIn = "B2C_1_Sign_In";
        //ユーザプロファイル変更ポリシー
        public static string PolicyEditProfile = "b2c_1_edit_profile";
        //パスワードリセットポリシー
        public static string PolicyResetPassword = "B2C_1_Pass_Reset";

        //要求するリソースサーバーのスコープ
        public static string[] ApiScopes = { "https://" + AzureAdB2CHostname + "/esapi/elastic.create offline_access" };
        //要求するリソースサーバーのURI
        public static string ApiEndpoint = "https://" + AzureAdB2CHostname + "/auth-response";


        /// <summary>
        /// Static initializers run in textual order. If this line moved below the two lines after
        /// it, they would see null, and AuthoritySignUpSignIn would become just "B2C_1_Sign_In". In
        /// the current order it is the base URL, ending in "/tfp/&lt;tenant&gt;/", followed by the
        /// policy name.
        /// </summary>
        private static string AuthorityBase = "https://" + AzureAdB2CHostname + "/tfp/" + Tenant + "/";
        public static string AuthoritySignUpSignIn = AuthorityBase + PolicySignUpSignIn;
        public static string AuthorityResetPassword = AuthorityBase + PolicyResetPassword;

        //パブリッククライアントアプリケーションオブジェクト
        public static IPublicClientApplication PublicClientApp { get; private set; }

        //コンストラクタ
        static AzureSetting()
        {
            PublicClientApp = PublicClientApplicationBuilder.Create(ClientId)
                .WithB2CAuthority(AuthoritySignUpSignIn)
                .WithRedirectUri(RedirectUri)
                .Build();
            // The cache callbacks are attached here, before any token request can read or write
            // the cache.
            TokenCacheHelper.Bind(PublicClientApp.UserTokenCache);
        }
    }
}
