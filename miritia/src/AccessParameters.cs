/*
 * Holds the state of one mailbox session, shared by reference between the login helper and its
 * callers: app and tenant ids, scopes, the latest token result and its expiry, the last error text
 * and the live EWS service object.
 */
using Microsoft.Exchange.WebServices.Data;
using Microsoft.Identity.Client;
using System;

namespace miritia
{
    public class AccessParameters
    {
        public string TenantId { get; set; }
        public string ClientId { get; set; }
        public AuthenticationResult authResult { get; set; }
        public string RedirectUri { get; set; } = "urn:ietf:wg:oauth:2.0:oob";
        public string[] Scopes { get; set; } = new string[] { "https://outlook.office365.com/EWS.AccessAsUser.All", "user.read" };
        public string Tenant_type { get; set; }
        public string _login_username { get; set; }
        public string _login_password { get; set; }
        public string _errorMessage { get; set; }
        public string _login_type { get; set; } = "MFA";
        public string currentmailbox { get; set; }
        public Office365LoginInterface _office365_interface { get; set; }
        /// <summary>
        /// Copied from ExpiresOn after each successful acquisition; LoginAgain measures the minutes
        /// left against it.
        /// </summary>
        public DateTimeOffset session_expire_time { get; set; }
        public ExchangeService exservices { get; set; }
    }
}
