/*
 * Sends one message through the Gmail API for the user given by codigoUsuario. It builds a
 * System.Net.Mail.MailMessage from separated address lists, an HTML body and attachment paths,
 * then converts it to MIME with MimeKit, base64url-encodes it and sends it as the authorized
 * account. The result is a status string: "MSG0" on success, "MSG6" when para is blank, and "MSG7"
 * plus the exception text on any failure.
 */
using System.Net.Mail;
using System.Web;
using Lanvinex.Utils.Mail;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Gmail.v1;
using Google.Apis.Util.Store;
using System.Threading;
using System.IO;
using System.Text;
using MimeKit;
using Google.Apis.Gmail.v1.Data;
using System;

namespace Lanvinex.WebServices.Apis.UpgradeCustom {
    public class GmailAPI {
        public string SendEmail(string codigoUsuario, string credentialsJson, string remetente, string para, string cc, string cco, string assunto, string corpo, string anexos, string arquivoHtml, string autoAssinatura, bool naoEnviarCopia) {
            MailMessage mailMessage = null;
            try {
                if (string.IsNullOrWhiteSpace(para)) {
                    return "MSG6";
                }
                string htmlContent = string.Empty;

                new DefaultClient().CheckSecurityProtocols();

                mailMessage = new MailMessage();
                mailMessage.From = new MailAddress(remetente, remetente);
                foreach (var email in para.Replace(";", ",").Split(',')) {
                    if (!string.IsNullOrEmpty(email)) {
                        mailMessage.To.Add(email.Trim());
                    }
                }
                if (!string.IsNullOrEmpty(cc?.Trim())) {
                    foreach (var email in cc.Replace(";", ",").Split(',')) {
                        if (!string.IsNullOrEmpty(email)) {
                            mailMessage.CC.Add(email.Trim());
                        }
                    }
                }
                if (!string.IsNullOrEmpty(cco?.Trim())) {
                    foreach (var email in cco.Replace(";", ",").Split(',')) {
                        if (!string.IsNullOrEmpty(email)) {
                            mailMessage.Bcc.Add(email.Trim());
                        }
                    }
                }
                // Unless naoEnviarCopia is set, the sender receives a blind copy of the message.
                if (!naoEnviarCopia) {
                    mailMessage.Bcc.Add(remetente);
                }

                mailMessage.Subject = assunto;
                mailMessage.IsBodyHtml = true;
                mailMessage.BodyEncoding = Encoding.UTF8;
                // An HTML file takes precedence over corpo and autoAssinatura, and a path that
                // does not exist leaves the body empty instead of failing. Without a file, corpo
                // is linkified and wrapped in pre with the signature after a blank line.
                if (!string.IsNullOrEmpty(arquivoHtml.Trim())) {
                    if (File.Exists(arquivoHtml)) {
                        htmlContent = EmailAPI.EncodeHtml(arquivoHtml);
                    }
                } else {
                    corpo = EmailAPI.ProcessLinks(corpo);
                    htmlContent = "<pre>" + corpo + "\n\n" + autoAssinatura + "</pre>";
                }
                // The body is carried only as a UTF-8 text/html alternate view, and Body itself
                // stays unset.
                AlternateView alternate = AlternateView.CreateAlternateViewFromString(htmlContent, new System.Net.Mime.ContentType("text/html"));
                alternate.ContentType.CharSet = Encoding.UTF8.WebName;
                mailMessage.AlternateViews.Add(alternate);
                if (!string.IsNullOrEmpty(anexos?.TrimEnd())) {
                    // Each comma-separated path becomes an Attachment, so a missing file throws
                    // and ends as "MSG7".
                    foreach (var path in anexos.Split(',')) {
                        Attachment attachment = new Attachment(path);
                        mailMessage.Attachments.Add(attachment);
                    }
                }

                string[] scopes = new string[] { GmailService.Scope.GmailSend };

                string applicationName = "ERP LANVINEX";

                UserCredential credential;
                var byteArray = Encoding.UTF8.GetBytes(credentialsJson);
                using (var stream = new MemoryStream(byteArray)) {
                    string credPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Lanvinex.WebServices.API";
                    // AuthorizeAsync reuses a token cached in the FileDataStore folder under the
                    // codigoUsuario key, and otherwise runs the interactive consent flow. Result
                    // blocks until a credential is available.
                    credential = GoogleWebAuthorizationBroker.AuthorizeAsync(
                        GoogleClientSecrets.Load(stream).Secrets, scopes, codigoUsuario, CancellationToken.None, new FileDataStore(credPath, true)).Result;
                }

                var service = new GmailService(new Google.Apis.Services.BaseClientService.Initializer() {
                    HttpClientInitializer = credential,
                    ApplicationName = applicationName
                });

                var message = MimeMessage.CreateFromMailMessage(mailMessage);

                var messageGmail = new Message() {
                    Raw = Encode(message.ToString())
                };

                service.Users.Messages.Send(messageGmail, "me").Execute();

                return "MSG0";
            } catch (Exception ex) {
                return "MSG7 " + ex.Message;
            } finally {
                // libera os arquivos anexados (nem todo runtime os fecha em MailMessage.Dispose)
                mailMessage?.Attachments.Dispose();
                mailMessage?.Dispose();
            }
        }

        /// <summary>
        /// Base64url without padding: '+' becomes '-', '/' becomes '_' and '=' is dropped. For
        /// example, "hi?" gives "aGk/" and then "aGk_", and "hi" gives "aGk=" and then "aGk".
        /// </summary>
        private static string Encode(string text) => Convert.ToBase64String(Encoding.UTF8.GetBytes(text)).Replace('+', '-').Replace('/', '_').Replace("=", "");
    }
}
