// Stand-in for an Exchange Server and for Exchange Online (outlook.office365.com): a small EWS
// server on 127.0.0.1 that answers FindFolder and ResolveNames over HTTPS for the mailboxes of its
// directory file, with Basic authentication. It also takes HTTP CONNECT, as a proxy would, and
// then answers on that tunnel itself, so that a fixed host name reaches it through http_proxy.
// Usage: EwsServer.exe <port> <certificate.pfx> <pfx password> <directory file>
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace EwsServer
{
    internal class DirectoryEntry
    {
        public string Domain;
        public string User;
        public string Password;
        public string Mailbox;
        public string Alias;
        public string[] Folders;
    }

    internal class Request
    {
        public string Method;
        public string Path;
        public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public byte[] Body = new byte[0];
    }

    internal static class Program
    {
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace Types = "http://schemas.microsoft.com/exchange/services/2006/types";
        private static readonly XNamespace Messages = "http://schemas.microsoft.com/exchange/services/2006/messages";
        private static X509Certificate2 certificate;
        private static string directoryPath;

        private static void Main(string[] args)
        {
            certificate = new X509Certificate2(args[1], args[2]);
            directoryPath = args[3];
            TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
            listener.Start();
            Console.WriteLine("EWS stand-in listening on 127.0.0.1:" + args[0]);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        private static void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    NetworkStream stream = client.GetStream();
                    byte[] first = new byte[1];
                    if (client.Client.Receive(first, SocketFlags.Peek) == 0)
                        return;
                    // A TLS handshake starts with 0x16; anything else is a plain HTTP request,
                    // of which only CONNECT is served.
                    if (first[0] != 0x16)
                    {
                        Request connect = ReadRequest(stream);
                        if (connect.Method != "CONNECT")
                        {
                            WriteResponse(stream, 405, "Method Not Allowed", "text/plain", "Only CONNECT is served without TLS.", null);
                            return;
                        }
                        byte[] established = Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection established\r\n\r\n");
                        stream.Write(established, 0, established.Length);
                    }
                    using (SslStream ssl = new SslStream(stream))
                    {
                        ssl.AuthenticateAsServer(certificate, false, SslProtocols.Tls12, false);
                        // Only one request is read per connection and each reply says Connection:
                        // close, whereas Exchange keeps the connection open for more requests.
                        Handle(ssl, ReadRequest(ssl));
                    }
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("EWS stand-in: " + ex.Message);
                }
            }
        }

        private static Request ReadRequest(Stream stream)
        {
            StringBuilder head = new StringBuilder();
            while (!head.ToString().EndsWith("\r\n\r\n"))
            {
                int b = stream.ReadByte();
                if (b < 0)
                    throw new IOException("The connection closed inside the request.");
                head.Append((char)b);
            }
            string[] lines = head.ToString().Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            string[] requestLine = lines[0].Split(' ');
            Request request = new Request { Method = requestLine[0], Path = requestLine[1] };
            foreach (string line in lines.Skip(1))
            {
                int colon = line.IndexOf(':');
                request.Headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
            }
            string length;
            // A body is read by Content-Length alone; a chunked body, which an HTTP/1.1 server
            // such as Exchange must accept, is not read here.
            if (request.Headers.TryGetValue("Content-Length", out length))
            {
                request.Body = new byte[int.Parse(length)];
                int read = 0;
                while (read < request.Body.Length)
                {
                    int n = stream.Read(request.Body, read, request.Body.Length - read);
                    if (n <= 0)
                        throw new IOException("The connection closed inside the request body.");
                    read += n;
                }
            }
            return request;
        }

        private static void WriteResponse(Stream stream, int status, string reason, string contentType, string body, string extraHeader)
        {
            byte[] content = Encoding.UTF8.GetBytes(body);
            string head = "HTTP/1.1 " + status + " " + reason + "\r\nContent-Type: " + contentType
                + "\r\nContent-Length: " + content.Length + "\r\nConnection: close\r\n"
                + (extraHeader != null ? extraHeader + "\r\n" : "") + "\r\n";
            byte[] headBytes = Encoding.ASCII.GetBytes(head);
            stream.Write(headBytes, 0, headBytes.Length);
            stream.Write(content, 0, content.Length);
            stream.Flush();
        }

        private static void Handle(Stream stream, Request request)
        {
            if (request.Method != "POST" || !request.Path.Equals("/EWS/Exchange.asmx", StringComparison.OrdinalIgnoreCase))
            {
                WriteResponse(stream, 404, "Not Found", "text/plain", "No EWS endpoint at " + request.Path, null);
                return;
            }
            DirectoryEntry user = Authenticate(request);
            if (user == null)
            {
                WriteResponse(stream, 401, "Unauthorized", "text/plain", "The user name or password is incorrect.", "WWW-Authenticate: Basic realm=\"EWS\"");
                return;
            }
            // The SOAP header is not read, so RequestServerVersion has no effect here, whereas
            // Exchange shapes its answer to the version asked for.
            XElement operation = XDocument.Parse(Encoding.UTF8.GetString(request.Body)).Root.Element(Soap + "Body").Elements().First();
            XElement message;
            if (operation.Name == Messages + "FindFolder")
                message = FindFolder(user, operation);
            else if (operation.Name == Messages + "ResolveNames")
                message = ResolveNames(operation);
            else
                message = Error("ErrorInvalidRequest", "The request is not supported: " + operation.Name.LocalName, "ResponseMessage");
            XDocument envelope = new XDocument(new XElement(Soap + "Envelope",
                new XAttribute(XNamespace.Xmlns + "s", Soap),
                new XAttribute(XNamespace.Xmlns + "t", Types),
                new XAttribute(XNamespace.Xmlns + "m", Messages),
                new XElement(Soap + "Body", new XElement(Messages + operation.Name.LocalName + "Response",
                    new XElement(Messages + "ResponseMessages", message)))));
            WriteResponse(stream, 200, "OK", "text/xml; charset=utf-8", envelope.ToString(SaveOptions.DisableFormatting), null);
        }

        private static List<DirectoryEntry> ReadDirectory()
        {
            return File.ReadAllLines(directoryPath)
                .Where(line => line.Trim().Length > 0 && !line.StartsWith("#"))
                .Select(line => line.Split(';'))
                .Select(fields => new DirectoryEntry
                {
                    Domain = fields[0].Split('\\')[0],
                    User = fields[0].Split('\\')[1],
                    Password = fields[1],
                    Mailbox = fields[2],
                    Alias = fields[3],
                    Folders = fields[4].Split(',')
                }).ToList();
        }

        // Basic authentication with the user name, DOMAIN\user or the mailbox address.
        private static DirectoryEntry Authenticate(Request request)
        {
            string header;
            if (!request.Headers.TryGetValue("Authorization", out header) || !header.StartsWith("Basic "))
                return null;
            string pair = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6)));
            int colon = pair.IndexOf(':');
            if (colon < 0)
                return null;
            string name = pair.Substring(0, colon);
            string password = pair.Substring(colon + 1);
            return ReadDirectory().FirstOrDefault(entry => entry.Password == password
                && (name.Equals(entry.User, StringComparison.OrdinalIgnoreCase)
                    || name.Equals(entry.Domain + "\\" + entry.User, StringComparison.OrdinalIgnoreCase)
                    || name.Equals(entry.Mailbox, StringComparison.OrdinalIgnoreCase)));
        }

        private static XElement Error(string code, string text, string messageName)
        {
            return new XElement(Messages + messageName,
                new XAttribute("ResponseClass", "Error"),
                new XElement(Messages + "MessageText", text),
                new XElement(Messages + "ResponseCode", code));
        }

        private static XElement FindFolder(DirectoryEntry user, XElement request)
        {
            string parent = (string)request.Descendants(Types + "DistinguishedFolderId").Select(id => id.Attribute("Id")).FirstOrDefault();
            // Only msgfolderroot is served and any other parent gives ErrorFolderNotFound, whereas
            // Exchange answers for each of its well-known folders; Traversal and Offset are not
            // read either.
            if (parent != "msgfolderroot")
                return Error("ErrorFolderNotFound", "The specified folder could not be found in the store.", "FindFolderResponseMessage");
            int max = (int?)request.Element(Messages + "IndexedPageFolderView")?.Attribute("MaxEntriesReturned") ?? int.MaxValue;
            string[] folders = user.Folders.Take(max).ToArray();
            return new XElement(Messages + "FindFolderResponseMessage",
                new XAttribute("ResponseClass", "Success"),
                new XElement(Messages + "ResponseCode", "NoError"),
                new XElement(Messages + "RootFolder",
                    new XAttribute("TotalItemsInView", user.Folders.Length),
                    new XAttribute("IncludesLastItemInRange", folders.Length == user.Folders.Length),
                    new XElement(Types + "Folders", folders.Select(name => new XElement(Types + "Folder",
                        new XElement(Types + "FolderId", new XAttribute("Id", Convert.ToBase64String(Encoding.UTF8.GetBytes(user.Mailbox + "/" + name)))),
                        new XElement(Types + "DisplayName", name))))));
        }

        // "SMTP:" followed by a prefix resolves every directory mailbox whose address, alias or
        // user name starts with it; an empty prefix resolves them all.
        private static XElement ResolveNames(XElement request)
        {
            string entry = (string)request.Element(Messages + "UnresolvedEntry") ?? "";
            string prefix = entry.StartsWith("SMTP:", StringComparison.OrdinalIgnoreCase) ? entry.Substring(5) : entry;
            bool contactData = (string)request.Attribute("ReturnFullContactData") == "true";
            // Matching is by prefix over the directory file alone and SearchScope is not read;
            // Exchange also searches contacts when the scope names them.
            List<DirectoryEntry> found = ReadDirectory().Where(e => e.Mailbox.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)
                || e.Alias.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)
                || e.User.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)).ToList();
            if (found.Count == 0)
                return Error("ErrorNameResolutionNoResults", "No results were found.", "ResolveNamesResponseMessage");
            return new XElement(Messages + "ResolveNamesResponseMessage",
                new XAttribute("ResponseClass", found.Count > 1 ? "Warning" : "Success"),
                new XElement(Messages + "ResponseCode", found.Count > 1 ? "ErrorNameResolutionMultipleResults" : "NoError"),
                new XElement(Messages + "ResolutionSet",
                    new XAttribute("TotalItemsInView", found.Count),
                    new XAttribute("IncludesLastItemInRange", true),
                    found.Select(e => new XElement(Types + "Resolution",
                        new XElement(Types + "Mailbox",
                            new XElement(Types + "Name", e.User),
                            new XElement(Types + "EmailAddress", e.Mailbox),
                            new XElement(Types + "RoutingType", "SMTP"),
                            new XElement(Types + "MailboxType", "Mailbox")),
                        contactData ? new XElement(Types + "Contact",
                            new XElement(Types + "DisplayName", e.User),
                            new XElement(Types + "Alias", e.Alias)) : null))));
        }
    }
}
