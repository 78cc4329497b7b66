/*
 * Starts a local mail API server for the "mail" test collection and points the mail clients at it
 * through environment variables. It also writes an attachment and an HTML body into a new temp
 * folder, and Dispose stops the server and deletes that folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace Lanvinex.Tests
{
    /// <summary>Starts the mail-API stand-in server on a free port and points SendGrid and Gmail at it.</summary>
    public class MailServerFixture : IDisposable
    {
        public const string Mailbox = "usuario@example.com";

        public MailServerFixture()
        {
            // Port 0 makes the OS pick a free port, which is read and then released for the server
            // to bind.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            BaseUrl = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            Server = new MailApiServer.MailApiServer(new Uri(BaseUrl).Port, Mailbox);
            Server.Start();
            // The SendGrid host is set without a trailing slash and the Gmail base URI with one.
            Environment.SetEnvironmentVariable("SENDGRID_HOST", BaseUrl.TrimEnd('/'));
            Environment.SetEnvironmentVariable("GMAIL_BASE_URI", BaseUrl);
            // A new GUID folder for each fixture keeps its files apart from other runs.
            Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            Attachment = Path.Combine(Folder, "nota.txt");
            File.WriteAllText(Attachment, "nota fiscal");
            Html = Path.Combine(Folder, "corpo.html");
            File.WriteAllText(Html, "<p>Olá, pedido pronto</p>");
        }

        public MailApiServer.MailApiServer Server { get; }

        public string BaseUrl { get; }

        public string Folder { get; }

        public string Attachment { get; }

        public string Html { get; }

        /// <summary>
        /// Returns the latest message with that subject, and throws if none has arrived.
        /// </summary>
        public MailApiServer.ReceivedMessage Last(string subject) => Server.Messages.Last(m => m.Subject == subject);

        public void Dispose()
        {
            Server.Dispose();
            Directory.Delete(Folder, true);
        }
    }

    [CollectionDefinition("mail")]
    public class MailCollection : ICollectionFixture<MailServerFixture>
    {
    }
}
