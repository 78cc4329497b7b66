/*
 * Tests the SendGrid, Gmail and Microsoft Graph mail senders, the OAuth helper and the HTML
 * helpers against a local mail server fixture. Each send test calls a sender, expects the returned
 * status code, then fetches the last message the fixture recorded for that subject and checks its
 * recipients, sender, body and attachments. Error tests change one input at a time and assert the
 * status code it produces. The OAuth tests get and refresh tokens at the fixture's token endpoint
 * and read the signed-in mailbox from its profile endpoint.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Google.Apis.Auth.OAuth2.Responses;
using Google.Apis.Util.Store;
using Lanvinex.WebServices.Apis.UpgradeCustom;
using Xunit;

namespace Lanvinex.Tests
{
    /// <summary>
    /// Places the class in the xUnit "mail" collection, so its tests never run in parallel with
    /// other tests in that collection.
    /// </summary>
    [Collection("mail")]
    public class MailTests
    {
        /// <summary>
        /// Supplies the server's BaseUrl, the attachment and HTML file paths, and Last(subject) for
        /// reading back what the server received.
        /// </summary>
        private readonly MailServerFixture mail;

        public MailTests(MailServerFixture mail)
        {
            this.mail = mail;
        }

        /// <summary>
        /// Profile, token and send endpoints point at the fixture. The authorize and logout
        /// endpoints are only turned into URLs in OAuthUrls. CredencialsCode becomes the state
        /// parameter of the authorization URL. Each call builds a new instance.
        /// </summary>
        private ClientCredentials Credentials() => new ClientCredentials("tenant", "cliente", "http://localhost/retorno", "segredo",
            "https://login.example.com/authorize", "Mail.Send User.Read", mail.BaseUrl + "v1.0/me", mail.BaseUrl + "token", mail.BaseUrl + "v1.0/me/sendMail",
            "https://login.example.com/logout") { CredencialsCode = "u1" };

        /// <summary>
        /// Every default is a valid input, so each error case overrides one argument and the
        /// returned code can be traced to that field alone. Cc, bcc, attachment and signature stay
        /// empty.
        /// </summary>
        private static string Send(string apiKey = "chave", string para = "ana@example.com", string assunto = "Pedido", string html = "", string remetente = "loja@example.com") =>
            new Lanvinex.WebServices.Apis.UpgradeCustom.SendGrid().SendEmail(apiKey, remetente, para, "", "", assunto, "corpo", "", html, "", true);

        /// <summary>The message the stand-in received, sent to two recipients, one cc, one bcc plus the sender's copy, with one attachment.</summary>
        private MailApiServer.ReceivedMessage Delivered(string subject, string service)
        {
            // Takes the latest message with this subject, so every test sends under its own
            // subject.
            var received = mail.Last(subject);
            Assert.Equal(service, received.Service);
            Assert.Equal(new[] { "ana@example.com", "bia@example.com" }, received.To);
            Assert.Equal(new[] { "caio@example.com" }, received.Cc);
            Assert.Equal(new[] { "davi@example.com", "loja@example.com" }, received.Bcc);
            Assert.Equal(new[] { "nota.txt" }, received.Attachments);
            return received;
        }

        [Fact]
        public void SendGridSends()
        {
            // The recipient list "a; b" has a space after the semicolon but still yields two
            // trimmed recipients. When an HTML file path is given, its contents replace the plain
            // body, as the Content check shows.
            var code = new Lanvinex.WebServices.Apis.UpgradeCustom.SendGrid().SendEmail("chave", "loja@example.com", "ana@example.com; bia@example.com", "caio@example.com", "davi@example.com",
                "Pedido 1", "corpo", mail.Attachment, mail.Html, "assinatura", false);

            Assert.Equal("MSG0", code);
            var received = Delivered("Pedido 1", "sendgrid");
            Assert.Equal("loja@example.com", received.From);
            Assert.Equal("<p>Olá, pedido pronto</p>", received.Content);

            // A null cc is accepted. The bcc "x;y" splits into two, and the sender's copy is added
            // after them as a third entry.
            Assert.Equal("MSG0", new Lanvinex.WebServices.Apis.UpgradeCustom.SendGrid().SendEmail("chave", "loja@example.com", "ana@example.com", null, "davi@example.com;eva@example.com",
                "Pedido 1b", "corpo", "", "", "", false));
            Assert.Equal(new[] { "davi@example.com", "eva@example.com", "loja@example.com" }, mail.Last("Pedido 1b").Bcc);
        }

        [Fact]
        public void SendGridErrors()
        {
            // A space-only recipient gives MSG1, an empty key MSG4, an empty subject MSG5, a
            // missing HTML file MSG2 and an empty sender MSG3.
            Assert.Equal("MSG1", Send(para: " "));
            Assert.Equal("MSG4", Send(apiKey: ""));
            Assert.Equal("MSG5", Send(assunto: ""));
            Assert.Equal("MSG2", Send(html: "/nao/existe.html"));
            Assert.Equal("MSG3", Send(remetente: ""));
        }

        [Fact]
        public async Task GmailSends()
        {
            // A random user key keeps this run from picking up a token stored by an earlier run.
            var user = "gmail-" + Guid.NewGuid();
            // Passing true makes the folder an absolute path under LocalApplicationData. The token
            // is stored under the user key before the send that names the same user.
            var store = new FileDataStore(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Lanvinex.WebServices.API", true);
            await store.StoreAsync(user, new TokenResponse { AccessToken = "token-google", TokenType = "Bearer", ExpiresInSeconds = 3600, IssuedUtc = DateTime.UtcNow });
            // Client secrets in the "installed" JSON layout, with only an id and a secret.
            var secrets = "{\"installed\":{\"client_id\":\"cliente\",\"client_secret\":\"segredo\"}}";

            var code = new GmailAPI().SendEmail(user, secrets, "loja@example.com", "ana@example.com;bia@example.com", "caio@example.com", "davi@example.com",
                "Pedido 2", "veja https://example.com", mail.Attachment, "", "assinatura", false);

            Assert.True(code == "MSG0", code);
            var received = Delivered("Pedido 2", "gmail");
            Assert.Equal("loja@example.com", received.From);
            Assert.Contains("<a href=\"https://example.com\">", received.Content);
            // Opening with FileShare.None throws IOException if any handle to the attachment is
            // still open, so this checks that the sender released the file.
            using (System.IO.File.Open(mail.Attachment, System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite, System.IO.FileShare.None)) { }

            // An empty recipient gives MSG6. A malformed sender gives "MSG7 " followed by detail
            // text.
            Assert.Equal("MSG6", new GmailAPI().SendEmail(user, secrets, "loja@example.com", "", "", "", "Pedido", "corpo", "", "", "", true));
            Assert.StartsWith("MSG7 ", new GmailAPI().SendEmail(user, secrets, "não é e-mail", "ana@example.com", "", "", "Pedido", "corpo", "", "", "", true));
        }

        [Fact]
        public void MicrosoftSends()
        {
            var token = new OAuthProvider().AuthorizeToken("codigo", Credentials());

            // The subject contains double quotes and must arrive unchanged, since Delivered
            // matches it exactly.
            var code = new MicrosoftAPI().SendEmailOAuth("loja@example.com", "ana@example.com;bia@example.com", "caio@example.com", "davi@example.com",
                "Pedido \"3\"", "corpo", mail.Attachment, mail.Html, "assinatura", false, mail.BaseUrl + "v1.0/me/sendMail", token);

            Assert.Equal("MSG0", code);
            var received = Delivered("Pedido \"3\"", "graph");
            Assert.Equal("<p>Olá, pedido pronto</p>", received.Content);
        }

        [Fact]
        public void MicrosoftErrors()
        {
            var url = mail.BaseUrl + "v1.0/me/sendMail";
            var valid = new OAuthProvider().AuthorizeToken("codigo", Credentials());
            // The token was created an hour ago with a 60-second lifetime, so it counts as
            // expired. Without a refresh token the send returns MSG3, the same as a null token or
            // a token the server does not recognise. With a refresh token it returns MSG4.
            var expired = new ClientToken("velho", "Bearer", "60", null) { CreationDate = DateTime.Now.AddHours(-1) };
            var expiredWithRefresh = new ClientToken("velho", "Bearer", "60", "renovar") { CreationDate = DateTime.Now.AddHours(-1) };
            Func<string, string, string, ClientToken, string> send = (para, html, anexos, token) =>
                new MicrosoftAPI().SendEmailOAuth("loja@example.com", para, "", "", "Pedido", "corpo", anexos, html, "", true, url, token);

            Assert.Equal("MSG1", send("", "", "", valid));
            Assert.Equal("MSG2", send("ana@example.com", "/nao/existe.html", "", valid));
            Assert.Equal("MSG3", send("ana@example.com", "", "", null));
            Assert.Equal("MSG3", send("ana@example.com", "", "", expired));
            Assert.Equal("MSG4", send("ana@example.com", "", "", expiredWithRefresh));
            Assert.Equal("MSG3", send("ana@example.com", "", "", new ClientToken("desconhecido", "Bearer", "3600", null)));
            // A missing attachment file gives "MSG5 " plus detail text.
            Assert.StartsWith("MSG5 ", send("ana@example.com", "", "/nao/existe.pdf", valid));
        }

        [Fact]
        public void OAuthUrls()
        {
            var provider = new OAuthProvider();
            var authorization = provider.CreateAuthorizationURL(Credentials());

            // Escapes are lowercase percent codes, the space in the scope becomes '+', state comes
            // from CredencialsCode and prompt=login is appended.
            Assert.Equal("https://login.example.com/authorize?client_id=cliente&redirect_uri=http%3a%2f%2flocalhost%2fretorno&response_type=code&state=u1&scope=Mail.Send+User.Read&prompt=login", authorization);
            // post_logout_redirect_uri is the entire authorization URL, percent-encoded.
            Assert.StartsWith("https://login.example.com/logout?post_logout_redirect_uri=https%3a%2f%2flogin.example.com%2fauthorize%3fclient_id%3dcliente%26",
                provider.CreateLogoutURL(Credentials()));
            Assert.Throws<ArgumentNullException>(() => provider.CreateAuthorizationURL(null));
            // Credentials holding only a logout endpoint cannot build the redirect and throw
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => provider.CreateLogoutURL(new ClientCredentials { LogoutEndpoint = "https://login.example.com/logout" }));
        }

        [Fact]
        public void TokensAndSignedInMailbox()
        {
            var provider = new OAuthProvider();
            var token = provider.AuthorizeToken("codigo", Credentials());
            var first = token.AccessToken;
            var firstRefresh = token.RefreshToken;

            Assert.False(token.Expired);
            // ExpiresIn stays the raw string from the token response.
            Assert.Equal("3600", token.ExpiresIn);
            Assert.NotNull(token.RefreshToken);
            Assert.Equal(MailServerFixture.Mailbox, provider.GetEmailAuthenticated(token, mail.BaseUrl + "v1.0/me"));

            // Refresh updates the same instance in place, giving it a new access token and a new
            // refresh token, and the profile call still works with it.
            Assert.Same(token, provider.RefreshToken(Credentials(), token));
            Assert.NotEqual(first, token.AccessToken);
            Assert.NotEqual(firstRefresh, token.RefreshToken);
            Assert.Equal(MailServerFixture.Mailbox, provider.GetEmailAuthenticated(token, mail.BaseUrl + "v1.0/me"));
            // An access token the server does not recognise returns null rather than throwing.
            Assert.Null(provider.GetEmailAuthenticated(new ClientToken("desconhecido", "Bearer", "3600", null), mail.BaseUrl + "v1.0/me"));

            // An unknown refresh token, or credentials holding only a token endpoint, surface the
            // HTTP error as WebException. An empty code throws ArgumentNullException before any
            // request is made.
            Assert.Throws<WebException>(() => provider.RefreshToken(Credentials(), new ClientToken("x", "Bearer", "3600", "desconhecido")));
            Assert.Throws<WebException>(() => provider.AuthorizeToken("codigo", new ClientCredentials { TokenEndpoint = mail.BaseUrl + "token" }));
            Assert.Throws<ArgumentNullException>(() => provider.AuthorizeToken("", Credentials()));
            // A null or non-numeric ExpiresIn never marks a token as expired.
            Assert.False(new ClientToken("x", "Bearer", null, null).Expired);
            Assert.False(new ClientToken("x", "Bearer", "logo", null).Expired);
        }

        [Fact]
        public void HtmlHelpers()
        {
            // EncodeHtml receives a file path and returns the file's contents.
            Assert.Equal("<p>Olá, pedido pronto</p>", EmailAPI.EncodeHtml(mail.Html));
            Assert.Equal("veja <a href=\"https://example.com/a?b=1\">https://example.com/a?b=1</a> agora", EmailAPI.ProcessLinks("veja https://example.com/a?b=1 agora"));
            // Text that is already an anchor is left unchanged rather than wrapped again.
            Assert.Equal("<a href=\"https://example.com\">x</a>", EmailAPI.ProcessLinks("<a href=\"https://example.com\">x</a>"));
            // The output keeps a space around "=" in the class attribute and a space before the
            // closing quote of href. Without a class name it leaves two spaces after "<a".
            Assert.Equal("<a class = \"anexo\" target=\"_blank\" href=\"https://example.com/doc \">Doc</a>", EmailAPI.ProcessAttachedLinks("https://example.com/doc", "Doc", "anexo"));
            Assert.Equal("<a  target=\"_blank\" href=\"https://example.com/doc \">Doc</a>", EmailAPI.ProcessAttachedLinks("https://example.com/doc", "Doc"));
        }
    }
}
