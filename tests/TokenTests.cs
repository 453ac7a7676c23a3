/*
 * Tests the Office 365 sign-in dialog, the token validity check, session renewal through
 * LoginAgain and the per-account token cache file. Jwt and Session build tokens and
 * AccessParameters whose expiry sits a chosen span from now. Tests that raise message boxes run
 * inside Ui.ShowDialog, which runs the script on the form's UI thread and collects each box's
 * text. That is how the failure messages of refused sign-ins are counted and read.
 */
using System;
using System.IdentityModel.Tokens.Jwt;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Exchange.WebServices.Data;
using Microsoft.Identity.Client;
using miritia;
using Xunit;

namespace Security.Tests
{
    // Multi-factor sign-in and token upkeep: Microsoft's sign-in service can't be had here, so
    // each runs up to MSAL and what follows is its error path.
    public class TokenTests
    {
        /// <summary>
        /// Builds an unsigned token whose validity window runs from notBefore to expires. Only that
        /// window matters to the checks below.
        /// </summary>
        private static string Jwt(DateTime notBefore, DateTime expires)
        {
            return new JwtSecurityTokenHandler().WriteToken(new JwtSecurityToken("https://sts.example", "https://outlook.office365.com", null, notBefore, expires));
        }

        /// <summary>
        /// Both the session expiry and the AuthenticationResult expiry are set to now plus left, so
        /// a negative span gives a session that has already expired on both counts.
        /// </summary>
        private static AccessParameters Session(string accessToken, TimeSpan left)
        {
            return new AccessParameters
            {
                exservices = new ExchangeService(),
                session_expire_time = DateTimeOffset.Now + left,
                authResult = new AuthenticationResult(accessToken, false, "uid", DateTimeOffset.Now + left, DateTimeOffset.Now + left, "tenant", null, null, new[] { "user.read" }, Guid.Empty)
            };
        }

        [Fact]
        public void MultiFactorLoginThatCannotReachSignInShowsTheErrorAndStaysOpen()
        {
            EWS_Office365Login dialog = new EWS_Office365Login
            {
                enterprise_client_id = "1b0d6a52-6f3c-4b8e-9a51-0c6c2f7d1e11",
                enterprise_tenant_id = "6f1c2a0e-3d4b-4c5a-8e9f-7a6b5c4d3e2f"
            };

            // The script runs on the dialog's UI thread after Shown. When the script returns, Ui
            // closes the dialog.
            Ui.Result shown = Ui.ShowDialog(dialog, result =>
            {
                Ui.Find<Button>(dialog, "radioButtonMFA").PerformClick();
                Ui.Find<Button>(dialog, "buttonConnect").PerformClick();
                // Pumps the UI thread until the timer in Ui has caught the first message box.
                Ui.Until(() => result.Messages.Count > 0);
                // Closed is false here, so the dialog did not shut itself after the failure.
                Assert.False(result.Closed);
            });

            Assert.NotEmpty(shown.Messages[0]);
            // After the failure, no connecting thread is left marked as running and no service was
            // stored.
            Assert.False(dialog.connecting_thread);
            Assert.Null(dialog.exservices);
        }

        [Fact]
        public void IsEmptyOrInvalidChecksTheTokensValidityWindow()
        {
            Office365LoginInterface login = new Office365LoginInterface();

            // An empty string counts as invalid. A window of five minutes ago to 55 minutes ahead
            // is valid, and a window that ended an hour ago is not.
            Assert.True(login._isEmptyOrInvalid(""));
            Assert.False(login._isEmptyOrInvalid(Jwt(DateTime.UtcNow.AddMinutes(-5), DateTime.UtcNow.AddMinutes(55))));
            Assert.True(login._isEmptyOrInvalid(Jwt(DateTime.UtcNow.AddHours(-2), DateTime.UtcNow.AddHours(-1))));
        }

        [Fact]
        public async Task LoginAgainKeepsTheServiceOutsideTheLastTenMinutesOrWhenTheTokenNoLongerParses()
        {
            Office365LoginInterface login = new Office365LoginInterface();
            // Thirty minutes are left, which is outside the last ten, so the same service instance
            // comes back without a new sign-in.
            AccessParameters fresh = Session(Jwt(DateTime.UtcNow.AddMinutes(-5), DateTime.UtcNow.AddMinutes(30)), TimeSpan.FromMinutes(30));
            // A token that doesn't parse also keeps the service, but it records an error message.
            AccessParameters unreadable = Session("not a token", TimeSpan.FromMinutes(30));
            ExchangeService freshService = fresh.exservices;
            ExchangeService unreadableService = unreadable.exservices;

            Assert.Same(freshService, await login.LoginAgain(fresh));
            Assert.Same(unreadableService, await login.LoginAgain(unreadable));
            Assert.NotEmpty(unreadable._errorMessage);
        }

        [Fact]
        public async Task LoginAgainRefreshesAnExpiredTokenAndWhenSignInFailsSaysSoAndKeepsTheToken()
        {
            Office365LoginInterface login = new Office365LoginInterface();
            // Both the token and the session ended 30 minutes ago, which forces a refresh. The
            // second session is still valid, but passing true forces a refresh anyway.
            AccessParameters expired = Session(Jwt(DateTime.UtcNow.AddHours(-2), DateTime.UtcNow.AddMinutes(-30)), TimeSpan.FromMinutes(-30));
            AccessParameters forced = Session(Jwt(DateTime.UtcNow.AddMinutes(-5), DateTime.UtcNow.AddMinutes(30)), TimeSpan.FromMinutes(30));
            AuthenticationResult expiredToken = expired.authResult;
            AuthenticationResult forcedToken = forced.authResult;
            Task<ExchangeService> first = null, second = null;

            // A plain form gives the two failing sign-ins a UI thread whose message boxes Ui can
            // capture, one per call.
            Ui.Result shown = Ui.ShowDialog(new Form(), _ =>
            {
                first = login.LoginAgain(expired);
                second = login.LoginAgain(forced, true);
                Ui.Until(() => first.IsCompleted && second.IsCompleted);
            });

            Assert.Equal(2, shown.Messages.Count);
            Assert.All(shown.Messages, message => Assert.StartsWith("Error acquiring access token", message));
            // A failed refresh leaves the earlier AuthenticationResult in place.
            Assert.Same(expiredToken, expired.authResult);
            Assert.Same(forcedToken, forced.authResult);
            // Even after the failure, the returned service carries OAuth credentials.
            Assert.IsType<OAuthCredentials>((await first).Credentials);
            Assert.IsType<OAuthCredentials>((await second).Credentials);
        }

        [Fact]
        public void TheTokenCacheFileIsKeptPerAccountTypeProtectedAndDeletedWhenAsked()
        {
            // The file name is the account type followed by msalcache.bin, so "target" gives
            // targetmsalcache.bin.
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "IXRENIX");
            string file = Path.Combine(folder, "targetmsalcache.bin");
            Directory.CreateDirectory(folder);
            // Puts an old plaintext cache in place before serialization is enabled.
            File.WriteAllText(file, "old cache");
            IPublicClientApplication first = PublicClientApplicationBuilder.Create("1b0d6a52-6f3c-4b8e-9a51-0c6c2f7d1e11").Build();
            TokenCacheHelper helper = new TokenCacheHelper { accout_type = "target" };

            // Enabling serialization sets CacheFilePath and leaves an existing file in place.
            helper.EnableSerialization(first.UserTokenCache);
            Assert.Equal(file, helper.CacheFilePath);
            Assert.True(File.Exists(file));
            // With _delete_action set, the next EnableSerialization call removes the file instead.
            helper._delete_action = true;
            helper.EnableSerialization(first.UserTokenCache);
            Assert.False(File.Exists(file));

            // An account in the cache is written protected and read back into another cache.
            ITokenCacheSerializer written = (ITokenCacheSerializer)first.UserTokenCache;
            // Loads a cache holding one account in the MSAL v3 JSON layout.
            written.DeserializeMsalV3(Encoding.UTF8.GetBytes("{\"Account\":{\"uid.utid-login.microsoftonline.com-utid\":{\"home_account_id\":\"uid.utid\",\"environment\":\"login.microsoftonline.com\",\"realm\":\"utid\",\"local_account_id\":\"uid\",\"username\":\"alice@contoso.example\",\"authority_type\":\"MSSTS\"}}}"));
            // Marking the state as changed makes the helper write the cache, encrypted with DPAPI
            // for the current user.
            helper.AfterAccessNotification(new TokenCacheNotificationArgs(written, "client", null, true, false, null, true, null, CancellationToken.None));
            byte[] stored = File.ReadAllBytes(file);
            Assert.DoesNotContain("alice@contoso.example", Encoding.UTF8.GetString(stored));
            Assert.Contains("alice@contoso.example", Encoding.UTF8.GetString(ProtectedData.Unprotect(stored, null, DataProtectionScope.CurrentUser)));

            ITokenCacheSerializer read = (ITokenCacheSerializer)PublicClientApplicationBuilder.Create("1b0d6a52-6f3c-4b8e-9a51-0c6c2f7d1e11").Build().UserTokenCache;
            // A fresh application's cache is filled from the protected file before access.
            helper.BeforeAccessNotification(new TokenCacheNotificationArgs(read, "client", null, false, false, null, false, null, CancellationToken.None));
            Assert.Contains("alice@contoso.example", Encoding.UTF8.GetString(read.SerializeMsalV3()));
        }
    }
}
