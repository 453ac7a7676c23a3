// Stand-in for the EWS Managed API: the plain types that the login library names.
namespace Microsoft.Exchange.WebServices.Data
{
    public enum ExchangeVersion
    {
        Exchange2007_SP1,
        Exchange2010,
        Exchange2010_SP2,
        Exchange2013,
        Exchange2013_SP1
    }

    public enum WellKnownFolderName
    {
        MsgFolderRoot
    }

    public enum ResolveNameSearchLocation
    {
        DirectoryOnly
    }

    public enum BasePropertySet
    {
        FirstClassProperties
    }

    public enum MapiPropertyType
    {
        Binary
    }

    public abstract class ExchangeCredentials
    {
        // The value of the Authorization header that the request carries.
        internal abstract string AuthorizationHeader { get; }
    }

    public class WebCredentials : ExchangeCredentials
    {
        private readonly string username;
        private readonly string password;

        public WebCredentials(string username, string password)
        {
            this.username = username;
            this.password = password;
        }

        /// <summary>
        /// Basic is sent with the first request here, whereas the library's WebCredentials give a
        /// NetworkCredential to the web request, which answers the server's challenge.
        /// </summary>
        internal override string AuthorizationHeader
        {
            get { return "Basic " + System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(this.username + ":" + this.password)); }
        }
    }

    public class OAuthCredentials : ExchangeCredentials
    {
        private readonly string token;

        public OAuthCredentials(string token)
        {
            this.token = token;
        }

        internal override string AuthorizationHeader
        {
            get { return "Bearer " + this.token; }
        }
    }

    public class Mailbox
    {
        public Mailbox(string address)
        {
            this.Address = address;
        }

        public string Address { get; }
    }

    public class Contact
    {
        public string Alias { get; internal set; }
    }

    public class NameResolution
    {
        public Mailbox Mailbox { get; internal set; }
        public Contact Contact { get; internal set; }
    }

    public class FolderView
    {
        public FolderView(int pageSize)
        {
            this.PageSize = pageSize;
        }

        internal int PageSize { get; }
    }

    public class PropertySet
    {
        /// <summary>
        /// The constructor keeps nothing, whereas the library's property set holds the base set it
        /// is given.
        /// </summary>
        public PropertySet(BasePropertySet basePropertySet)
        {
        }
    }

    public class ExtendedPropertyDefinition
    {
        public ExtendedPropertyDefinition(int tag, MapiPropertyType mapiType)
        {
        }
    }
}
