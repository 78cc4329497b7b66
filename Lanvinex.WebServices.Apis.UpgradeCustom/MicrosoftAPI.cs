/*
 * Sends mail by POSTing a JSON message to sendMailUrl with an OAuth bearer token. It checks the
 * recipients and the HTML source, assembles the payload with JDoc, JObject and JElement, and
 * checks the ClientToken before the HTTP call. The payload holds the subject, an Html body,
 * to/cc/bcc recipient arrays and base64 file attachments. Results are status strings: "MSG0" for
 * HTTP 200 or 202, "MSG1" when para is blank, "MSG2" for a missing HTML file, "MSG3" for a null or
 * non-refreshable token or HTTP 403, "MSG4" for an expired token that has a refresh token, and
 * "MSG5" for any other status or exception.
 */
using System;
using System.IO;
using System.Net.Mail;
using System.Web;
using Lanvinex.Utils;
using Lanvinex.Utils.Web;
using Lanvinex.Utils.Mail;
using static System.Environment;

namespace Lanvinex.WebServices.Apis.UpgradeCustom {
    public class MicrosoftAPI {
        public string SendEmailOAuth(string remetente, string para, string cc, string cco, string assunto, string corpo, string anexos, string arquivoHtml, string autoAssinatura, bool naoEnviarCopia, string sendMailUrl, ClientToken token) {
            try {
                if (string.IsNullOrWhiteSpace(para)) {
                    return "MSG1";
                }
                para = para.Replace(";", ",");
                string htmlContent = string.Empty;
                // A template path that does not exist is an error here ("MSG2"). Without a path,
                // corpo is linkified and wrapped in pre with the signature after a blank line.
                if (!string.IsNullOrWhiteSpace(arquivoHtml.Trim())) {
                    if (File.Exists(arquivoHtml)) {
                        htmlContent = EmailAPI.EncodeHtml(arquivoHtml);
                    }
                    else {
                        return "MSG2";
                    }
                }
                else {
                    corpo = EmailAPI.ProcessLinks(corpo);
                    htmlContent = "<pre>" + corpo + "\n\n" + autoAssinatura + "</pre>";
                }

                #region Construção do JSON para envio POST no HTTP request para ser enviado pelo Graph API
                //Cria o JSon a ser postado no request

                var jdoc = new JDoc();
                // The true flag is passed only for the recipient lists and attachments, which
                // receive repeated entries, and false for the single message and body objects.
                var message = new JObject("message", false);
                var jsonBody = new JObject("body", false);
                var toRecipients = new JObject("toRecipients", true);
                var ccRecipients = new JObject("ccRecipients", true);
                var bccRecipients = new JObject("bccRecipients", true);
                var attachments = new JObject("attachments", true);

                var elSubject = new JElement("subject", assunto);
                var elContentType = new JElement("contentType", "Html");
                var elContent = new JElement("content", htmlContent);

                //instancia os objetos e elementos
                jdoc.AddObject(message);
                jdoc.AddElement(message, elSubject);

                jdoc.AddElement(jsonBody, elContentType);

                jdoc.AddElement(jsonBody, elContent);
                jdoc.AddObject(message, jsonBody);

                // Each list becomes an array of emailAddress/address entries. A blank cc or cco
                // leaves its array empty, but the array is still added to message.
                BuildEmailAddress(para, jdoc, ref toRecipients);
                jdoc.AddObject(message, toRecipients);

                BuildEmailAddress(cc, jdoc, ref ccRecipients);
                jdoc.AddObject(message, ccRecipients);

                BuildEmailAddress(cco, jdoc, ref bccRecipients);
                // Unless naoEnviarCopia is set, the sender is appended to the bcc array after the
                // cco addresses.
                if (naoEnviarCopia == false) {
                    BuildEmailAddress(remetente, jdoc, ref bccRecipients);
                }
                jdoc.AddObject(message, bccRecipients);

                if (!string.IsNullOrWhiteSpace(anexos)) {
                    // Each comma-separated path is read whole into memory and sent inline as a
                    // fileAttachment. Its contentBytes are base64, and MimeMapping derives its
                    // contentType from the file extension.
                    foreach (var file in anexos.Split(',')) {
                        Byte[] arquivoByte = File.ReadAllBytes(file);
                        var filename = Path.GetFileName(file);

                        var attach = new JObject("", false);
                        var type = new JElement("@odata.type", "#microsoft.graph.fileAttachment");
                        var name = new JElement("name", filename);
                        var contentBytes = new JElement("contentBytes", Convert.ToBase64String(arquivoByte));
                        var contentType = new JElement("contentType", MimeMapping.GetMimeMapping(filename));
                        jdoc.AddElement(attach, type);
                        jdoc.AddElement(attach, name);
                        jdoc.AddElement(attach, contentBytes);
                        jdoc.AddElement(attach, contentType);
                        jdoc.AddObject(attachments, attach);
                    }
                }
                jdoc.AddObject(message, attachments);

                string jsonString = string.Empty;
                jdoc.SaveToString(ref jsonString);

                //Verifica se o cliente foi passado preenchido
                if (token == null) {
                    return "MSG3";
                }
                //verifica se o token está válido
                if (token.Expired) {
                    //Se o Refresh token é nulo chama mensagem 3
                    if (token.RefreshToken == null) {
                        return "MSG3";
                    }
                    else {
                        // An expired token that still has a refresh token yields "MSG4" without
                        // sending; this method never calls RefreshToken itself.
                        return "MSG4";
                    }
                }
                #endregion

                RestRequest httprq = new RestRequest(sendMailUrl);

                try {
                    //'Now you are ready to call Graph API
                    var access_token = token.AccessToken;

                    //'SendMail Function(Read the remark below before using this function)
                    //'You need to upgrade rights to Mail.Read + Mail.Send instead of just User.ReadWrite.All for this code block to work
                    httprq.Verb = "POST";
                    httprq.ContentType = "application/json";
                    httprq.SetParameter(jsonString);
                    httprq.AddHeader("Authorization", "Bearer " + access_token);

                    httprq.Send();
                    int status = httprq.GetStatus();

                    string statusString = status.ToString();
                    // Only 200 and 202 count as sent, and 403 maps to "MSG3". Any other status
                    // leaves the switch and reaches the final "MSG5" return.
                    switch (statusString) {
                        case "200":
                        case "202":
                            return "MSG0";
                        case "403":
                            return "MSG3";
                    }
                }
                finally {
                    // Runs after the status is read, whether the send returned normally or threw.
                    httprq.Clear(true);
                }
            }
            catch (Exception exMail) {
                return "MSG5 " + exMail.Message;
            }
            return "MSG5";
        }

        /// <summary>
        /// Splits on both ',' and ';' and appends one emailAddress object holding the trimmed
        /// address per piece to emailsObject. A null target or blank input adds nothing.
        /// </summary>
        private void BuildEmailAddress(string emails, JDoc jsonDoc, ref JObject emailsObject) {
            if (emailsObject != null && !string.IsNullOrWhiteSpace(emails)) {
                foreach (var em in emails.Split(',', ';')) {
                    JObject emailArray = new JObject("", false);
                    JObject emailAddr = new JObject("emailAddress", false);
                    JElement jsAddr = new JElement("address", em.Trim());
                    jsonDoc.AddElement(emailAddr, jsAddr);
                    jsonDoc.AddObject(emailArray, emailAddr);
                    jsonDoc.AddObject(emailsObject, emailArray);
                }
            }
        }
    }
}
