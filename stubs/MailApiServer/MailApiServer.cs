// Stand-in for the outside services that Lanvinex.WebServices.Apis reaches (SendGrid, Gmail, Microsoft Graph
// and an OAuth token server): one HttpListener on 127.0.0.1 that does their work for the calls the code makes.
// Each message it accepts is printed as one line and kept in Messages.
// Usage: MailApiServer.exe PORT [MAILBOX]   (MAILBOX: the signed-in Microsoft mailbox, default usuario@example.com)
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web;
using MimeKit;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MailApiServer {
    public class ReceivedMessage {
        public string Service { get; set; }
        public string From { get; set; }
        public List<string> To { get; set; } = new List<string>();
        public List<string> Cc { get; set; } = new List<string>();
        public List<string> Bcc { get; set; } = new List<string>();
        public string Subject { get; set; }
        public string Content { get; set; }
        public List<string> Attachments { get; set; } = new List<string>();

        public override string ToString() => string.Format("{0} | from: {1} | to: {2} | cc: {3} | bcc: {4} | subject: {5} | attachments: {6}",
            Service, From, string.Join(", ", To), string.Join(", ", Cc), string.Join(", ", Bcc), Subject, string.Join(", ", Attachments));
    }

    public class MailApiServer : IDisposable {
        private readonly HttpListener listener = new HttpListener();
        private readonly string mailbox;
        private readonly HashSet<string> accessTokens = new HashSet<string>();
        private readonly HashSet<string> refreshTokens = new HashSet<string>();
        private readonly List<ReceivedMessage> messages = new List<ReceivedMessage>();

        public MailApiServer(int port, string mailbox) {
            this.mailbox = mailbox;
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        public List<ReceivedMessage> Messages {
            get { lock (messages) return messages.ToList(); }
        }

        public void Start() {
            listener.Start();
            new Thread(() => {
                while (listener.IsListening) {
                    HttpListenerContext context;
                    try {
                        context = listener.GetContext();
                    } catch (Exception) {
                        return;
                    }
                    ThreadPool.QueueUserWorkItem(_ => Handle(context));
                }
            }) { IsBackground = true }.Start();
        }

        public void Dispose() => listener.Close();

        public static void Main(string[] args) {
            using (var server = new MailApiServer(int.Parse(args[0]), args.Length > 1 ? args[1] : "usuario@example.com")) {
                server.Start();
                Console.WriteLine("MailApiServer listening on http://127.0.0.1:" + args[0] + "/");
                Thread.Sleep(Timeout.Infinite);
            }
        }

        private void Handle(HttpListenerContext context) {
            HttpListenerRequest request = context.Request;
            Stream input = request.Headers["Content-Encoding"] == "gzip" ? new GZipStream(request.InputStream, CompressionMode.Decompress) : request.InputStream;
            string body = new StreamReader(input, Encoding.UTF8).ReadToEnd();
            string bearer = (request.Headers["Authorization"] ?? string.Empty).StartsWith("Bearer ") ? request.Headers["Authorization"].Substring(7).Trim() : string.Empty;
            string path = request.Url.AbsolutePath;
            int status;
            string answer = string.Empty;
            try {
                if (request.HttpMethod == "POST" && path == "/v3/mail/send") {
                    // Any non-empty bearer value is taken as a valid key here, unlike SendGrid,
                    // which answers 401 to an API key it does not know.
                    status = bearer == string.Empty ? 401 : Accept(ReadSendGrid(JObject.Parse(body))) ? 202 : 400;
                } else if (request.HttpMethod == "POST" && path.StartsWith("/gmail/v1/users/") && path.EndsWith("/messages/send")) {
                    // As with SendGrid above, any non-empty bearer passes here, whereas Gmail
                    // accepts only access tokens that Google issued.
                    status = bearer == string.Empty ? 401 : Accept(ReadGmail((string)JObject.Parse(body)["raw"])) ? 200 : 400;
                    answer = status == 200 ? JsonConvert.SerializeObject(new { id = NewToken() }) : answer;
                } else if (request.HttpMethod == "POST" && path == "/token") {
                    answer = IssueToken(HttpUtility.ParseQueryString(body));
                    status = answer == null ? 400 : 200;
                } else if (request.HttpMethod == "GET" && path == "/v1.0/me") {
                    status = Issued(bearer) ? 200 : 401;
                    answer = status == 200 ? JsonConvert.SerializeObject(new { mail = mailbox }) : answer;
                } else if (request.HttpMethod == "POST" && path == "/v1.0/me/sendMail") {
                    ReceivedMessage message = ReadGraph(JObject.Parse(body)["message"]);
                    // A bearer this server never issued gets 403 here, unlike Microsoft Graph,
                    // which answers 401 to an invalid token.
                    status = !Issued(bearer) ? 403 : Accept(message) ? 202 : 400;
                } else {
                    status = 404;
                }
            } catch (Exception ex) {
                status = 400;
                answer = JsonConvert.SerializeObject(new { error = ex.Message });
            }

            byte[] bytes = Encoding.UTF8.GetBytes(answer ?? string.Empty);
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private bool Accept(ReceivedMessage message) {
            if (string.IsNullOrEmpty(message.From) || message.To.Count + message.Cc.Count + message.Bcc.Count == 0) {
                return false;
            }
            lock (messages) {
                messages.Add(message);
            }
            Console.WriteLine(message);
            return true;
        }

        private static List<string> Values(JToken list, string path) => list == null ? new List<string>() : list.Select(e => (string)e.SelectToken(path)).ToList();

        private static ReceivedMessage ReadSendGrid(JObject json) {
            var message = new ReceivedMessage { Service = "sendgrid", From = (string)json.SelectToken("from.email"), Subject = (string)json["subject"] };
            foreach (JToken personalization in json["personalizations"] ?? new JArray()) {
                message.To.AddRange(Values(personalization["to"], "email"));
                message.Cc.AddRange(Values(personalization["cc"], "email"));
                message.Bcc.AddRange(Values(personalization["bcc"], "email"));
                message.Subject = (string)personalization["subject"] ?? message.Subject;
            }
            message.Content = (string)json["content"]?.LastOrDefault()?["value"];
            message.Attachments = Values(json["attachments"], "filename");
            return message;
        }

        private static ReceivedMessage ReadGmail(string raw) {
            byte[] bytes = Convert.FromBase64String(raw.Replace('-', '+').Replace('_', '/').PadRight(raw.Length + (4 - raw.Length % 4) % 4, '='));
            MimeMessage mime = MimeMessage.Load(new MemoryStream(bytes));
            return new ReceivedMessage {
                Service = "gmail",
                From = mime.From.Mailboxes.FirstOrDefault()?.Address,
                To = mime.To.Mailboxes.Select(m => m.Address).ToList(),
                Cc = mime.Cc.Mailboxes.Select(m => m.Address).ToList(),
                Bcc = mime.Bcc.Mailboxes.Select(m => m.Address).ToList(),
                Subject = mime.Subject,
                Content = mime.HtmlBody,
                Attachments = mime.Attachments.Select(a => a.ContentDisposition?.FileName ?? a.ContentType.Name).ToList()
            };
        }

        private ReceivedMessage ReadGraph(JToken json) => new ReceivedMessage {
            Service = "graph",
            From = mailbox,
            To = Values(json["toRecipients"], "emailAddress.address"),
            Cc = Values(json["ccRecipients"], "emailAddress.address"),
            Bcc = Values(json["bccRecipients"], "emailAddress.address"),
            Subject = (string)json["subject"],
            Content = (string)json.SelectToken("body.content"),
            Attachments = Values(json["attachments"], "name")
        };

        private string IssueToken(System.Collections.Specialized.NameValueCollection form) {
            string[] fields = form["grant_type"] == "authorization_code" ? new[] { "code", "client_id", "client_secret", "redirect_uri" }
                : form["grant_type"] == "refresh_token" ? new[] { "refresh_token", "client_id", "client_secret" } : null;
            // Any non-empty code, client_id, client_secret and redirect_uri are accepted, unlike a
            // real OAuth token server, which only redeems codes it issued, for a registered client
            // and redirect URI.
            if (fields == null || fields.Any(f => string.IsNullOrEmpty(form[f]))) {
                return null;
            }
            string access = NewToken(), refresh = NewToken();
            lock (accessTokens) {
                if (form["grant_type"] == "refresh_token" && !refreshTokens.Contains(form["refresh_token"])) {
                    return null;
                }
                accessTokens.Add(access);
                refreshTokens.Add(refresh);
            }
            // expires_in claims an hour, but Issued never checks age, so tokens from this stub
            // stay valid for the whole run of the process, which a real token server does not
            // allow.
            return JsonConvert.SerializeObject(new { access_token = access, token_type = "Bearer", expires_in = 3600, refresh_token = refresh });
        }

        private bool Issued(string token) {
            lock (accessTokens) return accessTokens.Contains(token);
        }

        private static string NewToken() {
            byte[] bytes = new byte[24];
            using (var random = RandomNumberGenerator.Create()) {
                random.GetBytes(bytes);
            }
            return BitConverter.ToString(bytes).Replace("-", string.Empty).ToLowerInvariant();
        }
    }
}
