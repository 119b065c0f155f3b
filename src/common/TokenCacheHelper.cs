/*
 * Persists the identity library's token cache in Constants.CacheFilePath. Before each cache
 * access, the file is read and decrypted with DPAPI under the current Windows user. After an
 * access that changed the cache, it is encrypted and written back. One lock serializes reads and
 * writes within the process, and only the same Windows user can decrypt the file.
 */
using Microsoft.Identity.Client;
using System.IO;
using System.Security.Cryptography;

namespace SolriVia.common
{
    class TokenCacheHelper
    {
        private static readonly object FileLock = new object();
        public static void BeforeAccessNotification(TokenCacheNotificationArgs args)
        {
            lock (FileLock)
            {
                // When the file does not exist, null is passed instead of decrypted bytes.
                args.TokenCache.DeserializeMsalV3(File.Exists(Constants.CacheFilePath)
                        ? ProtectedData.Unprotect(File.ReadAllBytes(Constants.CacheFilePath),
                                                 null,
                                                 DataProtectionScope.CurrentUser)

                        : null);
            }
        }

        public static void AfterAccessNotification(TokenCacheNotificationArgs args)
        {
            // if the access operation resulted in a cache update
            if (args.HasStateChanged)
            {
                lock (FileLock)
                {
                    // reflect changes in the persistent store
                    File.WriteAllBytes(Constants.CacheFilePath,
                                       ProtectedData.Protect(args.TokenCache.SerializeMsalV3(),
                                                            null,
                                                            DataProtectionScope.CurrentUser)
                                      );
                }
            }
        }

        /// <summary>
        /// This must run before the cache is first used, or cached tokens are neither loaded nor
        /// saved.
        /// </summary>
        internal static void Bind(ITokenCache tokenCache)
        {
            tokenCache.SetBeforeAccess(BeforeAccessNotification);
            tokenCache.SetAfterAccess(AfterAccessNotification);
        }
    }
}
