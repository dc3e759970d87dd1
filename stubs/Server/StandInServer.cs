// Stand-in for the servers the game talks to: the content CDN (the calls and add-on bundles) and
// the map service. One small HTTP server on this machine, reached as the proxy of every request
// (http_proxy and https_proxy): it serves the files under its content folder by URL path, whatever
// the host. An HTTPS request arrives as a CONNECT tunnel and is answered with a certificate for
// its host, issued by the server's own authority, whose certificate is written to a file for
// SSL_CERT_FILE to name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;

/// <summary>
/// Listens on loopback for proxy connections and answers one request per connection, then closes
/// it. The constructor makes a self-signed authority with its own RSA key, writes its certificate
/// as PEM and starts the listener; Port gives the port actually bound. Accept hands each connection
/// to Serve until Dispose stops the listener. Serve reads the request head; for CONNECT it replies
/// 200, switches to TLS with a host certificate that the authority signs and that is cached per
/// host under a lock, then reads the request inside. Respond answers the translator path from
/// cities.xml, else the content file at the path, or 404 when it is missing or lies outside the
/// folder.
/// </summary>
public sealed class StandInServer : IDisposable
{
    private readonly string contentFolder;
    private readonly TcpListener listener;
    private readonly X509Certificate2 authority;
    private readonly RSA authorityKey = RSA.Create(2048);
    private readonly Dictionary<string, X509Certificate2> hostCertificates = new Dictionary<string, X509Certificate2>();

    public StandInServer(string contentFolder, int port, string authorityFile)
    {
        this.contentFolder = Path.GetFullPath(contentFolder);
        CertificateRequest request = new CertificateRequest("CN=Call911 stand-in authority", authorityKey, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        request.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
        request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.KeyCertSign, true));
        authority = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
        File.WriteAllText(authorityFile, authority.ExportCertificatePem());
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        Task.Run(Accept);
    }

    public int Port { get; }

    public void Dispose()
    {
        listener.Stop();
    }

    private async Task Accept()
    {
        while (true)
        {
            TcpClient client;
            try
            {
                client = await listener.AcceptTcpClientAsync();
            }
            catch (ObjectDisposedException)
            {
                return;
            }
            catch (SocketException)
            {
                return;
            }
            _ = Task.Run(() => Serve(client));
        }
    }

    private async Task Serve(TcpClient client)
    {
        using (client)
        {
            try
            {
                Stream stream = client.GetStream();
                string[] requestLine = ReadHead(stream)[0].Split(' ');
                // Unlike a standard HTTPS proxy, which relays a CONNECT tunnel's bytes to the
                // named host, this one ends the TLS itself and answers the inner request.
                if (requestLine[0] == "CONNECT")
                {
                    string host = requestLine[1].Split(':')[0];
                    Write(stream, "HTTP/1.1 200 Connection established\r\n\r\n");
                    SslStream tls = new SslStream(stream);
                    await tls.AuthenticateAsServerAsync(CertificateFor(host));
                    stream = tls;
                    requestLine = ReadHead(stream)[0].Split(' ');
                }
                Respond(stream, requestLine[0], new Uri(new Uri("http://stand-in/"), requestLine[1]));
            }
            catch (Exception e) when (e is IOException || e is System.Security.Authentication.AuthenticationException)
            {
            }
        }
    }

    private void Respond(Stream stream, string method, Uri url)
    {
        if (url.AbsolutePath == "/call911_s/translator")
        {
            Send(stream, method, "200 OK", Encoding.UTF8.GetBytes(Translate(url.Query)));
            return;
        }
        string file = Path.GetFullPath(Path.Combine(contentFolder, Uri.UnescapeDataString(url.AbsolutePath).TrimStart('/')));
        byte[] body = file.StartsWith(contentFolder + Path.DirectorySeparatorChar) && File.Exists(file) ? File.ReadAllBytes(file) : null;
        Send(stream, method, body == null ? "404 Not Found" : "200 OK", body ?? Encoding.UTF8.GetBytes("not found"));
    }

    private static void Send(Stream stream, string method, string status, byte[] body)
    {
        Write(stream, "HTTP/1.1 " + status + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
        if (method != "HEAD")
        {
            stream.Write(body, 0, body.Length);
        }
        stream.Flush();
    }

    /// <summary>
    /// The map service's city lookup, from the city list in call911_s/cities.xml: the cities named
    /// so (towns only when asked), else error 2 when none of them can be played; names that begin
    /// alike as suggestions (error 1); else error 0. An empty name is a server error, 255.
    /// </summary>
    private string Translate(string query)
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        foreach (string pair in query.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            string[] parts = pair.Split('=', 2);
            parameters[parts[0]] = parts.Length > 1 ? Uri.UnescapeDataString(parts[1]).Trim().ToLowerInvariant() : "";
        }
        string name = parameters.TryGetValue("cityname", out string given) ? given : "";
        if (name.Length == 0)
        {
            return "<osm><error>255</error></osm>";
        }
        bool towns = parameters.TryGetValue("towns", out string withTowns) && withTowns == "yes";
        List<XElement> known = XDocument.Load(Path.Combine(contentFolder, "call911_s", "cities.xml")).Root.Elements("city")
            .Where(city => towns || (string)city.Attribute("town") != "yes").ToList();
        List<XElement> named = known.Where(city => ((string)city.Attribute("name")).ToLowerInvariant() == name).ToList();
        List<XElement> playable = named.Where(city => (string)city.Attribute("playable") != "no").ToList();
        if (playable.Count > 0)
        {
            return "<osm>" + string.Concat(playable.Select(city => "<city><node id=\"" + city.Attribute("id").Value + "\">"
                + string.Concat(new[] { "name", "population", "is_in" }.Select(key => Tag(key, city.Attribute(key))))
                + Tag("is_in:country", city.Attribute("country")) + Tag("is_in:state", city.Attribute("region")) + "</node></city>")) + "</osm>";
        }
        if (named.Count > 0)
        {
            return "<osm><error>2</error></osm>";
        }
        string start = name.Substring(0, Math.Min(3, name.Length));
        List<string> similar = known.Select(city => (string)city.Attribute("name")).Where(other => other.ToLowerInvariant().StartsWith(start)).Distinct().ToList();
        if (similar.Count > 0)
        {
            return "<osm><error>1</error>" + string.Concat(similar.Select(other => "<sug name=\"" + SecurityElement.Escape(other) + "\"/>")) + "</osm>";
        }
        return "<osm><error>0</error></osm>";
    }

    private static string Tag(string key, XAttribute value)
    {
        return value == null ? "" : "<tag k=\"" + key + "\" v=\"" + SecurityElement.Escape(value.Value) + "\"/>";
    }

    private X509Certificate2 CertificateFor(string host)
    {
        lock (hostCertificates)
        {
            if (!hostCertificates.TryGetValue(host, out X509Certificate2 certificate))
            {
                using (RSA key = RSA.Create(2048))
                {
                    CertificateRequest request = new CertificateRequest("CN=" + host, key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                    SubjectAlternativeNameBuilder names = new SubjectAlternativeNameBuilder();
                    names.AddDnsName(host);
                    request.CertificateExtensions.Add(names.Build());
                    byte[] serial = BitConverter.GetBytes(DateTime.UtcNow.Ticks);
                    X509Certificate2 issued = request.Create(authority.SubjectName, X509SignatureGenerator.CreateForRSA(authorityKey, RSASignaturePadding.Pkcs1), DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddMonths(6), serial);
                    certificate = X509CertificateLoader.LoadPkcs12(issued.CopyWithPrivateKey(key).Export(X509ContentType.Pkcs12), null);
                }
                hostCertificates[host] = certificate;
            }
            return certificate;
        }
    }

    /// <summary>
    /// The request line and headers, up to the empty line.
    /// </summary>
    private static List<string> ReadHead(Stream stream)
    {
        List<string> lines = new List<string>();
        StringBuilder line = new StringBuilder();
        int c;
        while ((c = stream.ReadByte()) >= 0)
        {
            if (c == '\n')
            {
                if (line.Length == 0)
                {
                    return lines;
                }
                lines.Add(line.ToString());
                line.Clear();
            }
            else if (c != '\r')
            {
                line.Append((char)c);
            }
        }
        throw new IOException("connection closed");
    }

    private static void Write(Stream stream, string text)
    {
        byte[] bytes = Encoding.ASCII.GetBytes(text);
        stream.Write(bytes, 0, bytes.Length);
    }
}
