/*
 * Wraps HttpWebRequest in a request object that can be reused. The caller sets Verb, ContentType,
 * headers and an optional body, then calls Send, which stores the status code and the response
 * text for GetStatus and GetResponse. Clear resets the body and the result between calls while
 * keeping the URL.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace Lanvinex.Utils.Web {
    /// <summary>Requisição HTTP simples: verbo, cabeçalhos e corpo; guarda o status e o texto da resposta, inclusive de erros 4xx e 5xx.</summary>
    public class RestRequest {
        private readonly string url;
        /// <summary>
        /// A header added again with the same name replaces the earlier value instead of adding a
        /// second one.
        /// </summary>
        private readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        private string parameter;
        private int status;
        private string response;

        public RestRequest(string url) {
            this.url = url;
        }

        public string Verb { get; set; } = "GET";

        public string ContentType { get; set; }

        public void AddHeader(string name, string value) {
            headers[name] = value;
        }

        public void SetParameter(string body) {
            parameter = body;
        }

        public void Send() {
            HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
            request.Method = Verb;
            // When ContentType is null, no Content-Type is sent.
            request.ContentType = ContentType;
            foreach (var header in headers) {
                request.Headers[header.Key] = header.Value;
            }

            // A body is written only when SetParameter has been called; without one,
            // Content-Length is left unset.
            if (parameter != null) {
                byte[] bytes = Encoding.UTF8.GetBytes(parameter);
                // The length counts UTF-8 bytes, not characters: "ção" has 3 characters but 5
                // bytes.
                request.ContentLength = bytes.Length;
                using (Stream stream = request.GetRequestStream()) {
                    stream.Write(bytes, 0, bytes.Length);
                }
            }

            HttpWebResponse webResponse;
            try {
                webResponse = request.GetResponse() as HttpWebResponse;
            } catch (WebException ex) when (ex.Response != null) {
                webResponse = ex.Response as HttpWebResponse;
            }

            using (webResponse) {
                using (StreamReader reader = new StreamReader(webResponse.GetResponseStream())) {
                    status = (int)webResponse.StatusCode;
                    response = reader.ReadToEnd();
                }
            }
        }

        public int GetStatus() => status;

        public string GetResponse() => response;

        /// <summary>Limpa o corpo e a resposta; com <paramref name="clearHeaders"/>, também os cabeçalhos.</summary>
        public void Clear(bool clearHeaders) {
            parameter = null;
            status = 0;
            response = null;
            if (clearHeaders) {
                headers.Clear();
            }
        }
    }
}
