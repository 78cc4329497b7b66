/*
 * Shared HTML helpers for the three mail senders. One reads a whole template file as UTF-8 text.
 * One wraps bare http, https and ftp URLs in anchor tags unless they directly follow href=". One
 * formats an attachment link that opens in a new tab and carries an optional class attribute.
 */
using System;
using System.IO;
using System.Net.Mime;
using System.Text;
using System.Text.RegularExpressions;
using SendGrid;
using SendGrid.Helpers.Mail;

namespace Lanvinex.WebServices.Apis.UpgradeCustom {
    public static class EmailAPI {

        public static string EncodeHtml(string filename) {
            FileStream f;
            string content = "";

            f = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read);
            // When the stream cannot seek, nothing is read and the empty string is returned.
            if (f.CanSeek) {
                Byte[] buffer = new Byte[Convert.ToInt32(f.Length)];
                f.Seek(0, SeekOrigin.Begin);
                f.Read(buffer, 0, Convert.ToInt32(f.Length));
                content = UTF8Encoding.UTF8.GetString(buffer);
            }
            f.Close();
            return content;
        }

        public static string ProcessLinks(string corpo) {
            return Regex.Replace(corpo, @"(?<!href=\"")((http|https|ftp)\://[a-zA-Z0-9\-\.]+(\.[a-zA-Z]{2,3})?(:[a-zA-Z0-9]*)?/?([a-zA-Z0-9\-\._\?\,\'/\\\+&amp;:%\$#\=!~])*)", "<a href=\"$1\">$1</a>");
        }

        public static string ProcessAttachedLinks(string linkGerDoc, string textoGerDoc, string classe = "") => string.Format("<a {2} target=\"_blank\" href=\"{0} \">{1}</a>", linkGerDoc, textoGerDoc, !string.IsNullOrEmpty(classe) ? "class = \"" + classe + "\"" : string.Empty);
    }
}
