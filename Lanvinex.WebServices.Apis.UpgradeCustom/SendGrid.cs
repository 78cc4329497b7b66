/*
 * Sends one message through the SendGrid client library. It first checks for recipients, an API
 * key and a subject, then picks the HTML body, builds one email to all para addresses with cc and
 * bcc lists, optionally blind-copies the sender, attaches files as base64 and waits synchronously
 * for the send. Results are status strings: "MSG0" on a success status, "MSG1", "MSG4" and "MSG5"
 * for blank para, key and subject, "MSG2" for a missing HTML file, and "MSG3" for a failed send or
 * an exception.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Lanvinex.Utils;
using Lanvinex.Utils.Web;
using Lanvinex.Utils.Mail;

namespace Lanvinex.WebServices.Apis.UpgradeCustom {
    public class SendGrid {

        public string SendEmail(string apiKey, string remetente, string para, string cc, string cco, string assunto, string corpo, string anexos, string arquivoHtml, string autoAssinatura, bool naoEnviarCopia) {
            try {
                if (string.IsNullOrWhiteSpace(para)) {
                    return "MSG1";
                }
                if (string.IsNullOrWhiteSpace(apiKey)) {
                    return "MSG4";
                }
                if (string.IsNullOrWhiteSpace(assunto)) {
                    return "MSG5";
                }

                string htmlContent = string.Empty;
                if (!string.IsNullOrWhiteSpace(arquivoHtml.Trim())) {
                    if (File.Exists(arquivoHtml)) {
                        htmlContent = EmailAPI.EncodeHtml(arquivoHtml);
                    } else {
                        return "MSG2";
                    }
                } else {
                    corpo = EmailAPI.ProcessLinks(corpo);
                    htmlContent = "<pre>" + corpo + "\n\n" + autoAssinatura + "</pre>";
                }
                para = para.Replace(";", ",");

                // corpo becomes the plain-text part next to the HTML. With a template file it is
                // the raw corpo, and otherwise it is the linkified text.
                var msg = global::SendGrid.Helpers.Mail.MailHelper.CreateSingleEmailToMultipleRecipients(new global::SendGrid.Helpers.Mail.EmailAddress(remetente), BuildEmailsAddress(para), assunto, corpo, htmlContent);

                var emailsCC = BuildEmailsAddress(cc);
                if (emailsCC.Count > 0) {
                    msg.AddCcs(emailsCC);
                }

                var emailsCco = BuildEmailsAddress(cco);
                if (emailsCco.Count > 0) {
                    msg.AddBccs(emailsCco);
                }

                // The sender is blind-copied only when naoEnviarCopia is false and the sender's
                // address appears as a substring in none of para, cc and cco.
                if (naoEnviarCopia == false && !para.Contains(remetente) && !(cc ?? string.Empty).Contains(remetente) && !(cco ?? string.Empty).Contains(remetente)) {
                    msg.AddBcc(remetente);
                }

                // SENDGRID_HOST comes from the environment; when it is unset, the null value
                // leaves the client on its default host.
                var envio = new global::SendGrid.SendGridClient(apiKey, Environment.GetEnvironmentVariable("SENDGRID_HOST"));

                if (!string.IsNullOrWhiteSpace(anexos)) {
                    foreach (var file in anexos.Split(',')) {
                        Byte[] arquivoByte = File.ReadAllBytes(file);
                        var filename = Path.GetFileName(file);

                        msg.AddAttachment(filename, Convert.ToBase64String(arquivoByte));
                    }
                }

                var response = envio.SendEmailAsync(msg).Result;
                if (response != null && response.IsSuccessStatusCode) {
                    return "MSG0";
                }
            } catch (Exception exMail) {
                return "MSG3 " + exMail.Message;
            }
            return "MSG3";
        }

        private List<global::SendGrid.Helpers.Mail.EmailAddress> BuildEmailsAddress(string emails) {
            var emailsAdress = new List<global::SendGrid.Helpers.Mail.EmailAddress>();

            if (!string.IsNullOrWhiteSpace(emails)) {
                foreach (var em in emails.Split(',', ';')) {
                    if (!string.IsNullOrWhiteSpace(em)) {
                        emailsAdress.Add(new global::SendGrid.Helpers.Mail.EmailAddress(em.Trim()));
                    }
                }
            }

            return emailsAdress;
        }
    }
}
