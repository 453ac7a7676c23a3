/*
 * Persists the MSAL user token cache to a file encrypted with Windows DPAPI for the current user.
 * EnableSerialization picks the file under the roaming application data folder, optionally deletes
 * it and registers the two callbacks. MSAL then calls BeforeAccessNotification to load the file
 * and AfterAccessNotification to save changes. Errors are swallowed, so a missing, corrupt or
 * locked file lets sign-in go on with whatever MSAL holds in memory.
 */
using Microsoft.Identity.Client;
using System;
using System.IO;
using System.Security.Cryptography;

namespace miritia
{
    public class TokenCacheHelper
    {
        /// <summary>
        /// The lock belongs to this instance, so it serializes file reads and writes made through
        /// this helper only, not across processes or other helper instances.
        /// </summary>
        private readonly object FileLock = new object();
        public string CacheFilePath = "";
        public string accout_type { get; set; }
        public bool _delete_action { get; set; }

        public void BeforeAccessNotification(TokenCacheNotificationArgs args)
        {
            try
            {
                lock (FileLock)
                {
                    // When there is no file, null is passed with shouldClearExistingCache set to
                    // false.
                    args.TokenCache.DeserializeMsalV3(File.Exists(CacheFilePath)
                            ? ProtectedData.Unprotect(File.ReadAllBytes(CacheFilePath),
                                                        null,
                                                        DataProtectionScope.CurrentUser)
                            : null, false);
                }
            }
            catch
            {
            }
        }
        public void AfterAccessNotification(TokenCacheNotificationArgs args)
        {
            try
            {
                // if the access operation resulted in a cache update
                if (args.HasStateChanged)
                {
                    lock (FileLock)
                    {
                        // reflect changes in the persistent store
                        byte[] data = ProtectedData.Protect(args.TokenCache.SerializeMsalV3()
                            , null
                            , DataProtectionScope.CurrentUser);
                        if (data != null)
                        {
                            File.WriteAllBytes(CacheFilePath, data);
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Appends each backslash-separated segment of AppendPath and skips empty ones, so a
        /// leading, trailing or doubled backslash adds no empty part; on an exception the path
        /// built so far is returned.
        /// </summary>
        private string PathCombine(string sourcePath, string AppendPath)
        {
            string path = sourcePath;
            try
            {
                string[] parts = AppendPath.Split(new char[] { '\\' });
                foreach (string part in parts)
                {
                    if (!string.IsNullOrEmpty(part))
                        path = System.IO.Path.Combine(path, part);
                }
            }
            catch
            {
            }
            return path;
        }

        internal void EnableSerialization(ITokenCache tokenCache)
        {
            try
            {
                string CacheFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                CacheFolderPath = PathCombine(CacheFolderPath, @"IXRENIX");
                if (!System.IO.Directory.Exists(CacheFolderPath))
                    System.IO.Directory.CreateDirectory(CacheFolderPath);

                // The account type is a file-name prefix, so each type gets its own cache; for
                // example "work" gives workmsalcache.bin, and a null type gives msalcache.bin.
                CacheFilePath = PathCombine(CacheFolderPath, accout_type + @"msalcache.bin");
                try
                {
                    // The file is deleted before the callbacks are set, so the first
                    // BeforeAccessNotification finds no file and loads nothing persisted.
                    if (_delete_action)
                    {
                        if (File.Exists(CacheFilePath))
                            File.Delete(CacheFilePath);
                    }
                }
                catch
                {

                }
                tokenCache.SetBeforeAccess(BeforeAccessNotification);
                tokenCache.SetAfterAccess(AfterAccessNotification);
            }
            catch
            {
            }
        }
    }
}
