/*
 * Gets and renews Microsoft identity tokens for Exchange Web Services and rebuilds the EWS service
 * object around them. GetAccessToken signs in interactively, and RefreshAccessToken forces a
 * silent refresh from the cache, falling back to interactive sign-in when that fails. Both write
 * their result into the AccessParameters they are given, which serves as the shared session state.
 * LoginAgain decides when to refresh, then replaces exservices with a new service that carries the
 * fresh bearer token and the anchor mailbox header. Each acquisition builds a new client
 * application and hooks it to the file-backed token cache, after copying the account type and
 * delete flag onto the cache helper.
 */
using Microsoft.Exchange.WebServices.Data;
using Microsoft.Identity.Client;
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace miritia
{
    public class Office365LoginInterface
    {
        public string enterprise_tenant_id { get; set; }
        public string enterprise_client_id { get; set; }
        public string username { get; set; }
        public bool _delete_action { get; set; }
        public string accout_type { get; set; }
        /// <summary>
        /// Static, so one client is shared by every instance; only the "common" branch of
        /// GetAccessToken assigns it, and each such call replaces the previous client.
        /// </summary>
        static IPublicClientApplication _application;
        /// <summary>
        /// One helper per instance; its account type and delete flag are copied from this object's
        /// properties before every acquisition, so those properties must be set first.
        /// </summary>
        public TokenCacheHelper _tokenCacheHelper = new TokenCacheHelper();

        /// <summary>
        /// Runs an interactive sign-in with the configured scopes and returns the result, also
        /// copying the token, expiry and username into accessParameters. On an MsalException it
        /// shows a message box and returns null, leaving accessParameters unchanged; other
        /// exceptions reach the caller.
        /// </summary>
        public async Task<AuthenticationResult> GetAccessToken(AccessParameters accessParameters)
        {
            AuthenticationResult authResult = null;
            // These must be set before EnableSerialization runs below, because it reads them to
            // choose the cache file and to decide whether to delete it.
            _tokenCacheHelper.accout_type = accout_type;
            _tokenCacheHelper._delete_action = _delete_action;
            try
                {
                    // A Tenant_type of exactly "common" adds an Azure public cloud authority whose
                    // tenant part is that value, with authority validation on; any other value,
                    // including null, uses the tenant id alone.
                    if (accessParameters.Tenant_type == "common")
                    {
                        _application = PublicClientApplicationBuilder.Create(accessParameters.ClientId)
                                                                                             .WithTenantId(accessParameters.TenantId)
                                                                                             .WithAuthority(AzureCloudInstance.AzurePublic,
                                                                                                accessParameters.Tenant_type, true)
                                                                                             .WithRedirectUri(accessParameters.RedirectUri)
                                                                                             .Build();
                        // The cache is hooked before the interactive call, so the new account and
                        // tokens are written through to the encrypted cache file.
                        _tokenCacheHelper.EnableSerialization(_application.UserTokenCache);
                        authResult = await _application.AcquireTokenInteractive(accessParameters.Scopes).ExecuteAsync();
                        if (authResult != null)
                        {
                            accessParameters.authResult = authResult;
                            accessParameters.session_expire_time = authResult.ExpiresOn;
                            // Account.Username replaces any username typed earlier, so the field
                            // names the account that actually signed in.
                            accessParameters._login_username = authResult.Account.Username;
                            accessParameters._login_type = "MFA";
                        }
                    }
                    else
                    {
                        IPublicClientApplication publicClientApplication = PublicClientApplicationBuilder.Create(accessParameters.ClientId)
                                                                                             .WithTenantId(accessParameters.TenantId)
                                                                                             .WithRedirectUri(accessParameters.RedirectUri)
                                                                                             .Build();
                        _tokenCacheHelper.EnableSerialization(publicClientApplication.UserTokenCache);
                        authResult = await publicClientApplication.AcquireTokenInteractive(accessParameters.Scopes).ExecuteAsync();
                        if (authResult != null)
                        {
                            accessParameters.authResult = authResult;
                            accessParameters.session_expire_time = authResult.ExpiresOn;
                            accessParameters._login_username = authResult.Account.Username;
                            accessParameters._login_type = "MFA";
                        }
                    }
                }
                catch (MsalException ex)
                {
                    MessageBox.Show("Error acquiring access token: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            return authResult;
        }

        /// <summary>
        /// Renews a token without a dialog where possible and returns the new result, or null.
        /// WithForceRefresh(true) makes MSAL fetch a new token even while the cached one is still
        /// valid. The callers in this class keep the old result when null comes back.
        /// </summary>
        public async Task<AuthenticationResult> RefreshAccessToken(AuthenticationResult authenticationResult, AccessParameters accessParameters)
        {
            AuthenticationResult authResult = null;
            _tokenCacheHelper.accout_type = accout_type;
            _tokenCacheHelper._delete_action = _delete_action;
            try
                {
                    IEnumerable<IAccount> accounts;
                    if (accessParameters.Tenant_type == "common")
                    {
                        IPublicClientApplication application = PublicClientApplicationBuilder.Create(accessParameters.ClientId)
                                                                                            .WithTenantId(accessParameters.TenantId)
                                                                                            .WithAuthority(AzureCloudInstance.AzurePublic,
                                                                                                accessParameters.Tenant_type, true)
                                                                                            .WithRedirectUri(accessParameters.RedirectUri)
                                                                                            .Build();
                        _tokenCacheHelper.EnableSerialization(application.UserTokenCache);
                        accounts = await application.GetAccountsAsync();
                        // Account choice in the common branch: the passed result's account first;
                        // with no result and an empty cache, an interactive sign-in; otherwise the
                        // first cached account. Example: with a null result and two cached
                        // accounts, the first one from GetAccountsAsync is refreshed.
                        if (authenticationResult != null)
                        {
                            authResult = await application.AcquireTokenSilent(accessParameters.Scopes, authenticationResult.Account).
                              WithForceRefresh(true).ExecuteAsync();
                        }
                        else if (accounts.Count() == 0)
                        {
                            // GetAccessToken already copies its result into accessParameters, so
                            // the copy below writes the same values again.
                            authResult = await GetAccessToken(accessParameters);
                        }
                        else
                        {
                            authResult = await application.AcquireTokenSilent(accessParameters.Scopes, accounts.FirstOrDefault()).
                        WithForceRefresh(true).ExecuteAsync();
                        }

                        if (authResult != null)
                        {
                            accessParameters.authResult = authResult;
                            accessParameters.session_expire_time = authResult.ExpiresOn;
                            accessParameters._login_username = authResult.Account.Username;
                            accessParameters._login_type = "MFA";
                        }
                    }
                    else
                    {
                        // This branch reads authenticationResult.Account directly, so it needs a
                        // non-null previous result; a null one throws a NullReferenceException,
                        // which the MsalException handler does not catch.
                        IPublicClientApplication publicClientApplication = PublicClientApplicationBuilder.Create(accessParameters.ClientId)
                                                                                             .WithTenantId(accessParameters.TenantId)
                                                                                             .WithRedirectUri(accessParameters.RedirectUri)
                                                                                             .Build();
                        _tokenCacheHelper.EnableSerialization(publicClientApplication.UserTokenCache);
                        authResult = await publicClientApplication.AcquireTokenSilent(accessParameters.Scopes, authenticationResult.Account).
                              WithForceRefresh(true).ExecuteAsync();
                        if (authResult != null)
                        {
                            accessParameters.authResult = authResult;
                            accessParameters.session_expire_time = authResult.ExpiresOn;
                            accessParameters._login_username = authResult.Account.Username;
                            accessParameters._login_type = "MFA";
                        }
                    }
                }
                catch (MsalException ex)
                {
                    // Any MSAL failure whose message lacks "throttled" falls back to interactive
                    // sign-in, whose result or null is returned, and the message stays in
                    // _errorMessage.
                    accessParameters._errorMessage = ex.Message;
                    // When throttled, it waits about 16.7 minutes (999999 ms) without blocking the
                    // calling thread, and null is returned.
                    if (accessParameters._errorMessage.Contains("throttled"))
                    {
                        accessParameters._errorMessage = "";
                        await Task.Delay(999999);
                    }
                    else
                        authResult = await GetAccessToken(accessParameters);
                }
            return authResult;
        }

        /// <summary>
        /// Returns true for a null or empty token, or for one whose validity window excludes the
        /// current UTC time. Example: a token valid from 09:00 to 10:00 UTC and checked at 10:05
        /// UTC gives true. The string is parsed without signature checks, and a string that is not
        /// a well-formed JWT makes the constructor throw instead of returning true.
        /// </summary>
        public bool _isEmptyOrInvalid(string token)
        {
            if (string.IsNullOrEmpty(token))
            {
                return true;
            }
            else
            {
                JwtSecurityToken jwtToken = new JwtSecurityToken(token);
                if (jwtToken == null || jwtToken.ValidFrom > DateTime.UtcNow || jwtToken.ValidTo < DateTime.UtcNow)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Returns the session's EWS service, renewing the token and the service only when the
        /// stored expiry is under 10 minutes away or the token fails _isEmptyOrInvalid. A null
        /// parameter object gives null. A null exservices is returned as null without any sign-in.
        /// Exceptions go to _errorMessage, and the current service is returned.
        /// </summary>
        public async Task<ExchangeService> LoginAgain(AccessParameters _access_paramiter)
        {
            try
            {
                if (_access_paramiter != null)
                {
                    if (_access_paramiter.exservices != null)
                    {
                        double lefttime = 60;
                        try
                        {
                            // Example: an expiry of 14:30 local at 14:24 gives 6 minutes, which
                            // triggers a rebuild; an expiry already passed gives a negative value,
                            // which also triggers it.
                            lefttime = (_access_paramiter.session_expire_time.LocalDateTime - DateTime.Now).TotalMinutes;
                        }
                        catch
                        {
                            // If the difference cannot be computed, 60 minutes is assumed, which
                            // keeps the current connection while the token is valid.
                            lefttime = 60;
                        }
                        // The rebuild runs inside the last 10 minutes, after the expiry too, or
                        // when the current token is outside its validity window; a token that
                        // does not parse as a JWT throws there: the connection is kept and the
                        // error goes to _errorMessage.
                        if (lefttime < 10 || _isEmptyOrInvalid(_access_paramiter.authResult.AccessToken))
                        {
                            // A linked interface object, when set, does the refresh with its own
                            // cache helper and account type; otherwise this instance's helper is
                            // used. The ?? keeps the previous result when the refresh returns
                            // null.
                            if (_access_paramiter._office365_interface != null)
                            {
                                _access_paramiter.authResult = await _access_paramiter._office365_interface.RefreshAccessToken(_access_paramiter.authResult, _access_paramiter) ?? _access_paramiter.authResult;
                            }
                            else
                                _access_paramiter.authResult = await RefreshAccessToken(_access_paramiter.authResult, _access_paramiter) ?? _access_paramiter.authResult;

                            // When no token comes back, the current one is kept. A new service
                            // object is built so that only that token's credentials and headers
                            // are on it.
                            _access_paramiter.exservices = new ExchangeService();
                            // Every rebuild points at the fixed Exchange Online EWS endpoint.
                            _access_paramiter.exservices.Url = new Uri("https://outlook.office365.com/EWS/Exchange.asmx");
                            _access_paramiter.exservices.Credentials = new OAuthCredentials(_access_paramiter.authResult.AccessToken);
                            if (!string.IsNullOrEmpty(_access_paramiter.currentmailbox))
                            {
                                // The header names the mailbox that Exchange should route these
                                // requests to.
                                _access_paramiter.exservices.HttpHeaders.Add("X-AnchorMailbox", _access_paramiter.currentmailbox);
                            }
                            // RefreshAccessToken clears the message before it waits, so this
                            // check only fires when a throttling message was left by other code.
                            if (_access_paramiter._errorMessage != null)
                            {
                                if (_access_paramiter._errorMessage.Contains("throttled"))
                                {
                                    _access_paramiter._errorMessage = "";
                                    await Task.Delay(999999);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A null _access_paramiter never enters the try body, so this line only runs with
                // a non-null object.
                _access_paramiter._errorMessage = ex.Message;
            }
            return _access_paramiter?.exservices;
        }

        /// <summary>
        /// Does the same rebuild as the other overload, but with no time check: whenever exservices
        /// exists and the stored token is non-empty, it forces a refresh and replaces the service.
        /// A null authResult throws inside the try, the error ends up in _errorMessage, and the
        /// service is left unchanged.
        /// </summary>
        public async Task<ExchangeService> LoginAgain(AccessParameters _access_paramiter, bool checkIt)
        {
            try
            {
                if (_access_paramiter != null)
                {
                    if (_access_paramiter.exservices != null)
                    {
                        if (!string.IsNullOrEmpty(_access_paramiter.authResult.AccessToken))
                        {
                            if (_access_paramiter._office365_interface != null)
                            {
                                _access_paramiter.authResult = await _access_paramiter._office365_interface.RefreshAccessToken(_access_paramiter.authResult, _access_paramiter) ?? _access_paramiter.authResult;
                            }
                            else
                                _access_paramiter.authResult = await RefreshAccessToken(_access_paramiter.authResult, _access_paramiter) ?? _access_paramiter.authResult;

                            // The service is replaced even when the refresh returned null; it then
                            // carries the previous token again.
                            _access_paramiter.exservices = new ExchangeService();
                            _access_paramiter.exservices.Url = new Uri("https://outlook.office365.com/EWS/Exchange.asmx");
                            _access_paramiter.exservices.Credentials = new OAuthCredentials(_access_paramiter.authResult.AccessToken);
                            if (!string.IsNullOrEmpty(_access_paramiter.currentmailbox))
                            {
                                _access_paramiter.exservices.HttpHeaders.Add("X-AnchorMailbox", _access_paramiter.currentmailbox);
                            }
                            // This is the same throttling wait as in the other overload, and the
                            // rebuilt service is returned after it.
                            if (_access_paramiter._errorMessage != null)
                            {
                                if (_access_paramiter._errorMessage.Contains("throttled"))
                                {
                                    _access_paramiter._errorMessage = "";
                                    await Task.Delay(999999);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _access_paramiter._errorMessage = ex.Message;
            }
            return _access_paramiter?.exservices;
        }

    }
}
