// Stand-in for the EWS Managed API: ExchangeService speaks EWS SOAP (FindFolder, ResolveNames)
// over HTTPS with HttpWebRequest, so the certificate callback and the proxy setting apply.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace Microsoft.Exchange.WebServices.Data
{
    public class ExchangeService
    {
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace Types = "http://schemas.microsoft.com/exchange/services/2006/types";
        private static readonly XNamespace Messages = "http://schemas.microsoft.com/exchange/services/2006/messages";
        private readonly ExchangeVersion version;

        public ExchangeService()
            : this(ExchangeVersion.Exchange2013_SP1)
        {
        }

        public ExchangeService(ExchangeVersion requestedServerVersion)
        {
            this.version = requestedServerVersion;
            this.Timeout = 100000;
            this.HttpHeaders = new Dictionary<string, string>();
        }

        public ExchangeCredentials Credentials { get; set; }
        public Uri Url { get; set; }
        /// <summary>
        /// Setting this changes nothing here, because Send never reads it; the library then sends
        /// the running user's Windows credentials.
        /// </summary>
        public bool UseDefaultCredentials { get; set; }
        public int Timeout { get; set; }
        public IDictionary<string, string> HttpHeaders { get; }

        /// <summary>
        /// Here FindFolders returns nothing and drops the answer, whereas the library returns the
        /// folders found; the view's offset is always sent as 0.
        /// </summary>
        public void FindFolders(WellKnownFolderName parentFolderName, FolderView view)
        {
            this.Send(new XElement(Messages + "FindFolder",
                new XAttribute("Traversal", "Shallow"),
                new XElement(Messages + "FolderShape", new XElement(Types + "BaseShape", "Default")),
                new XElement(Messages + "IndexedPageFolderView",
                    new XAttribute("MaxEntriesReturned", view.PageSize),
                    new XAttribute("Offset", 0),
                    new XAttribute("BasePoint", "Beginning")),
                new XElement(Messages + "ParentFolderIds",
                    new XElement(Types + "DistinguishedFolderId", new XAttribute("Id", parentFolderName.ToString().ToLowerInvariant())))));
        }

        public IList<NameResolution> ResolveName(string nameToResolve, ResolveNameSearchLocation searchScope, bool returnContactDetails, PropertySet contactDataPropertySet)
        {
            // searchScope and contactDataPropertySet are ignored here: SearchScope is always
            // ActiveDirectory and ContactDataShape is always AllProperties, whereas the library
            // sends what they ask for.
            XElement response = this.Send(new XElement(Messages + "ResolveNames",
                new XAttribute("ReturnFullContactData", returnContactDetails ? "true" : "false"),
                new XAttribute("SearchScope", "ActiveDirectory"),
                new XAttribute("ContactDataShape", "AllProperties"),
                new XElement(Messages + "UnresolvedEntry", nameToResolve)));
            return response.Descendants(Types + "Resolution").Select(resolution => new NameResolution
            {
                Mailbox = new Mailbox((string)resolution.Element(Types + "Mailbox")?.Element(Types + "EmailAddress")),
                Contact = new Contact { Alias = (string)resolution.Element(Types + "Contact")?.Element(Types + "Alias") }
            }).ToList();
        }

        // Posts one request and gives back its response message; an HTTP error or an EWS error
        // throws with the server's message.
        private XElement Send(XElement request)
        {
            XDocument envelope = new XDocument(new XElement(Soap + "Envelope",
                new XAttribute(XNamespace.Xmlns + "soap", Soap),
                new XAttribute(XNamespace.Xmlns + "t", Types),
                new XAttribute(XNamespace.Xmlns + "m", Messages),
                new XElement(Soap + "Header", new XElement(Types + "RequestServerVersion", new XAttribute("Version", this.version))),
                new XElement(Soap + "Body", request)));
            byte[] body = Encoding.UTF8.GetBytes(envelope.ToString(SaveOptions.DisableFormatting));

            HttpWebRequest web = (HttpWebRequest)WebRequest.Create(this.Url);
            web.Method = "POST";
            web.ContentType = "text/xml; charset=utf-8";
            web.Accept = "text/xml";
            web.Timeout = this.Timeout;
            if (this.Credentials != null)
                web.Headers[HttpRequestHeader.Authorization] = this.Credentials.AuthorizationHeader;
            foreach (KeyValuePair<string, string> header in this.HttpHeaders)
                web.Headers[header.Key] = header.Value;
            web.ContentLength = body.Length;
            using (Stream stream = web.GetRequestStream())
                stream.Write(body, 0, body.Length);

            string text;
            try
            {
                using (WebResponse response = web.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                    text = reader.ReadToEnd();
            }
            catch (WebException ex) when (ex.Response is HttpWebResponse)
            {
                HttpWebResponse failed = (HttpWebResponse)ex.Response;
                using (StreamReader reader = new StreamReader(failed.GetResponseStream()))
                    text = reader.ReadToEnd().Trim();
                // Failures come as WebException or InvalidOperationException here, whereas the
                // library throws ServiceRequestException or ServiceResponseException.
                throw new WebException("The request failed. (" + (int)failed.StatusCode + ") " + failed.StatusDescription
                    + (text.Length > 0 ? ": " + text : ""), ex, ex.Status, ex.Response);
            }

            XElement message = XDocument.Parse(text).Descendants()
                .FirstOrDefault(element => element.Name.Namespace == Messages && element.Attribute("ResponseClass") != null);
            if (message == null)
                throw new InvalidOperationException("The response received from the service didn't contain valid XML.");
            if ((string)message.Attribute("ResponseClass") == "Error")
                throw new InvalidOperationException((string)message.Element(Messages + "MessageText") ?? (string)message.Element(Messages + "ResponseCode"));
            return message;
        }
    }
}
