/*
 * Implements the OAuth 2.0 authorization-code flow over plain HTTP. It builds sign-in and logout
 * URLs from ClientCredentials, exchanges an authorization code or a refresh token for tokens by
 * POSTing a form-encoded body to the token endpoint, and reads the JSON reply into a ClientToken.
 * The JSON is scanned by hand for a fixed set of keys instead of being fully parsed. ClientToken
 * keeps the time its expiry window began, so Expired can compare the elapsed time with expires_in,
 * and RefreshToken updates an existing token object in place.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace Lanvinex.WebServices.Apis.UpgradeCustom {
    public class OAuthProvider {

        /// <summary>
        /// Builds one name=value pair with the value URL-encoded and an optional trailing '&amp;';
        /// ("scope", "a b", true) gives "scope=a+b&amp;".
        /// </summary>
        public string PostFormat(string name, string value, bool separator) {
            return name + "=" + HttpUtility.UrlEncode(value) + (separator ? "&" : string.Empty);
        }

        private Stream GetResponseStream(HttpWebResponse response) {
            return response.GetResponseStream();
        }

        /// <summary>
        /// The four expected keys start as null, so any field missing from the reply reaches the
        /// ClientToken constructor as null. expires_in stays a string, and Expired parses it later.
        /// </summary>
        private ClientToken CreateToken(string json) {
            Dictionary<string, string> parameters = new Dictionary<string, string>() {
                { "access_token", null },
                { "token_type", null },
                { "expires_in", null },
                { "refresh_token", null }
            };

            GetJsonParameters(json, ref parameters);

            ClientToken oauthToken = new ClientToken(parameters["access_token"],
                                                       parameters["token_type"],
                                                       parameters["expires_in"],
                                                       parameters["refresh_token"]);

            return oauthToken;
        }

        /// <summary>
        /// Splits the reply on ',' and each piece on ':', and keeps only pieces with exactly two
        /// parts whose key is already in parameters. For example,
        /// {"access_token":"abc","expires_in":3599} sets access_token to "abc" and expires_in to
        /// "3599". A piece whose value itself contains ':' has more parts and is skipped. Any
        /// exception becomes an ArgumentException.
        /// </summary>
        private void GetJsonParameters(string json, ref Dictionary<string, string> parameters) {
            try {
                string[] rows = json.Split(',');

                foreach (string row in rows) {
                    string[] names = row.Split(':');
                    if (names.Length == 2) {
                        var jsonName = ExtractJsonValue(names[0]);
                        var jsonValue = ExtractJsonValue(names[1]);

                        if (parameters.ContainsKey(jsonName)) {
                            parameters[jsonName] = jsonValue;
                        }
                    }
                }

            } catch {
                throw new ArgumentException("O servidor enviou um JSon inesperado.");
            }
        }

        /// <summary>
        /// Quoted text yields what lies between the first and last double quote. Otherwise the
        /// result is the first run of digits, or the empty string when there is none, so unquoted
        /// true or null values become empty.
        /// </summary>
        private string ExtractJsonValue(string s) => s.Contains("\"") ? Regex.Match(s, "\"(.*)\"").Groups[1].Value : Regex.Match(s, "[0-9]+").Groups[0].Value;

        /// <summary>
        /// Produces
        /// AuthEndpoint?client_id=…&amp;redirect_uri=…&amp;response_type=code&amp;state=…&amp;scope=…&amp;prompt=login,
        /// with every value URL-encoded. CredencialsCode travels as the state value, and
        /// prompt=login asks the provider to show the sign-in page again.
        /// </summary>
        public string CreateAuthorizationURL(ClientCredentials credentials) {
            if (credentials == null) throw new ArgumentNullException("credentials");
            if (string.IsNullOrEmpty(credentials.Scopes)) throw new ArgumentException("Ao menos um escopo deve ser informado.");

            // Parsing through Uri throws on a relative or malformed AuthEndpoint before anything
            // else is built.
            string strUrl = new Uri(credentials.AuthEndpoint).ToString();
            if (!strUrl.EndsWith("?")) {
                strUrl += "?";
            }

            StringBuilder builder = new StringBuilder(strUrl);
            builder.Append(PostFormat("client_id", credentials.ClientId, true));
            builder.Append(PostFormat("redirect_uri", credentials.RedirectUri, true));
            builder.Append(PostFormat("response_type", "code", true));
            builder.Append(PostFormat("state", credentials.CredencialsCode, true));
            builder.Append(PostFormat("scope", credentials.Scopes, true));
            builder.Append(PostFormat("prompt", "login", false));

            return builder.ToString();
        }

        public string CreateLogoutURL(ClientCredentials credentials) {
            if (credentials == null) throw new ArgumentNullException("credentials");
            if (string.IsNullOrEmpty(credentials.Scopes)) throw new ArgumentException("Ao menos um escopo deve ser informado.");

            string strUrl = new Uri(credentials.LogoutEndpoint).ToString();
            if (!strUrl.EndsWith("?")) {
                strUrl += "?";
            }

            StringBuilder builder = new StringBuilder(strUrl);
            // The complete authorization URL, URL-encoded, becomes post_logout_redirect_uri, so
            // the logout redirect points at a new sign-in request.
            builder.Append(PostFormat("post_logout_redirect_uri", this.CreateAuthorizationURL(credentials), false));

            return builder.ToString();
        }

        /// <summary>Converte o token de autorização em um token que autorize as demais ações no sistema.</summary>
        /// <param name="authorizationToken">O token de autorização.</param>
        /// <param name="credentials">As credenciais de acesso da aplicação.</param>
        public virtual ClientToken AuthorizeToken(string authorizationToken, ClientCredentials credentials) {
            if (string.IsNullOrEmpty(authorizationToken)) throw new ArgumentNullException("authorizationToken");
            if (credentials == null) throw new ArgumentNullException("credentials");

            // Form body for the authorization_code grant. OAuth requires redirect_uri to match the
            // one in the authorization request, and both take it from credentials.RedirectUri.
            StringBuilder builder = new StringBuilder();

            builder.Append(PostFormat("code", authorizationToken, true));
            builder.Append(PostFormat("client_id", credentials.ClientId, true));
            builder.Append(PostFormat("client_secret", credentials.ClientSecret, true));
            builder.Append(PostFormat("redirect_uri", credentials.RedirectUri, true));
            builder.Append(PostFormat("grant_type", "authorization_code", false));

            // TLS 1.2 is OR-ed into the process-wide setting, so protocols already enabled stay on
            // and every later HttpWebRequest in the process is affected.
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
            try {
                return this.Post(new Uri(credentials.TokenEndpoint), builder);
            } catch (WebException ex) {
                throw ex;
            } catch (Exception ex) {
                throw ex;
            }
        }

        /// <summary>
        /// The URL-encoded form is sent as ASCII with an explicit Content-Length, and the whole
        /// reply is read and turned into a ClientToken. A non-success HTTP status makes GetResponse
        /// throw a WebException, which reaches the caller.
        /// </summary>
        private ClientToken Post(Uri uri, StringBuilder builder) {
            HttpWebRequest postRequest = WebRequest.Create(uri) as HttpWebRequest;
            postRequest.Method = "POST";
            postRequest.ContentType = "application/x-www-form-urlencoded";

            byte[] postBytes = Encoding.ASCII.GetBytes(builder.ToString());
            postRequest.ContentLength = postBytes.Length;

            using (Stream postStream = postRequest.GetRequestStream()) {
                postStream.Write(postBytes, 0, postBytes.Length);
                postStream.Flush();
            }

            using (HttpWebResponse response = postRequest.GetResponse() as HttpWebResponse) {
                using (Stream stream = this.GetResponseStream(response)) {
                    using (StreamReader reader = new StreamReader(stream)) {
                        return CreateToken(reader.ReadToEnd());
                    }
                }
            }
        }

        /// <summary>
        /// Uses the refresh_token grant and copies the result into the token passed in, which is
        /// also returned, so every holder of that object sees the new access token. A reply without
        /// refresh_token keeps the old one, and CreationDate is reset last so Expired measures from
        /// now.
        /// </summary>
        public ClientToken RefreshToken(ClientCredentials credentials, ClientToken token) {
            if (credentials == null) throw new ArgumentNullException("credentials");

            StringBuilder builder = new StringBuilder();

            builder.Append(PostFormat("refresh_token", token.RefreshToken, true));
            builder.Append(PostFormat("client_id", credentials.ClientId, true));
            builder.Append(PostFormat("client_secret", credentials.ClientSecret, true));
            builder.Append(PostFormat("grant_type", "refresh_token", false));

            try {
                ClientToken newToken = Post(new Uri(credentials.TokenEndpoint), builder);
                token.AccessToken = newToken.AccessToken;
                token.ExpiresIn = newToken.ExpiresIn;
                token.TokenType = newToken.TokenType;
                token.RefreshToken = newToken.RefreshToken ?? token.RefreshToken;
                token.CreationDate = DateTime.Now;

            } catch (WebException ex) {
                throw ex;
            } catch (Exception ex) {
                throw ex;
            }

            return token;
        }

        /// <summary>
        /// GETs the JSON at url with the bearer token and returns the value under the mail key, or
        /// null when the reply has none.
        /// </summary>
        public string GetEmailAuthenticated(ClientToken token, string url) {
            Lanvinex.Utils.Web.RestRequest req = new Lanvinex.Utils.Web.RestRequest(url) { Verb = "GET", ContentType = "application/json" };
            req.AddHeader("Authorization", "Bearer " + token.AccessToken);
            req.Send();

            var retorno = req.GetResponse();
            var parameters = new Dictionary<string, string>() { { "mail", null } };

            GetJsonParameters(retorno, ref parameters);

            return parameters["mail"];
        }
    }

    /// <summary>
    /// Settings holder for one OAuth application; the parameterless constructor leaves every
    /// property null, and neither constructor sets CredencialsCode.
    /// </summary>
    [Serializable]
    public class ClientCredentials {

        public ClientCredentials() { }

        public ClientCredentials(string tenantId, string clientId, string redirectUri, string clientSecret, string authEndpoint, string scopes, string getUserUri, string tokenEndPoint, string sendMailUri, string logoutEndpoint) {
            TenantId = tenantId;
            ClientId = clientId;
            ClientSecret = clientSecret;
            RedirectUri = redirectUri;
            AuthEndpoint = authEndpoint;
            Scopes = scopes;
            GetUserUri = getUserUri;
            TokenEndpoint = tokenEndPoint;
            SendMailUri = sendMailUri;
            LogoutEndpoint = logoutEndpoint;
        }

        /// <summary>Id do Tenant para o Office365(Microsoft)</summary>
        public string TenantId { get; set; }

        /// <summary>Id da aplicação a Ser autenticada.</summary>
        public string ClientId { get; set; }

        /// <summary>Segredo da aplicação.</summary>
        public string ClientSecret { get; set; }

        /// <summary>Rota de redirecionamento da aplicação.</summary>
        public string RedirectUri { get; set; }

        /// <summary>Endereco da autorização OAuth.</summary>
        public string AuthEndpoint { get; set; }

        /// <summary>Escopo da aplicação.</summary>
        public string Scopes { get; set; }

        /// <summary>Endpoint do Microsoft Graph onde as requisições do app devem ser enviadas.</summary>
        public string GetUserUri { get; set; }

        /// <summary>
        /// Endpoint to which AuthorizeToken and RefreshToken POST their form bodies.
        /// </summary>
        public string TokenEndpoint { get; set; }

        /// <summary>Enviar email.</summary>
        public string SendMailUri { get; set; }

        /// <summary>Logout na conta, endpoint especial.</summary>
        public string LogoutEndpoint { get; set; }

        /// <summary>Usuário que está logado.</summary>
        public string CredencialsCode { get; set; }
    }

    /// <summary>
    /// Token holder whose creation field marks the start of the expiry window. Every assignment to
    /// ExpiresIn, including the one in the constructor, resets it to now.
    /// </summary>
    [Serializable]
    public class ClientToken {
        private DateTime creation;
        private string expiresIn;

        public ClientToken(string acessToken, string tokenType, string expiresIn, string refreshToken) {
            AccessToken = acessToken;
            TokenType = tokenType;
            ExpiresIn = expiresIn;
            RefreshToken = refreshToken;
            this.CreationDate = DateTime.Now;
        }

        public string AccessToken { get; set; }

        public string TokenType { get; set; }

        public string RefreshToken { get; set; }

        public string OwnerToken { get; set; }

        /// <summary>
        /// Tempo em segundos que o token é válido.
        /// </summary>
        public string ExpiresIn {
            get => this.expiresIn;
            set {
                this.expiresIn = value;
                this.creation = DateTime.Now;
            }
        }

        public DateTime CreationDate {
            get => this.creation;
            set => this.creation = value;
        }

        /// <summary>Verifica se o token está expirado.</summary>
        public bool Expired {
            // A missing or non-numeric expires_in counts as never expired. Otherwise the token
            // expires once more than ExpiresIn seconds have passed since creation; with "3600" and
            // a start at 10:00:00, it is false at 10:59:59 and true at 11:00:01.
            get {
                if (string.IsNullOrEmpty(expiresIn)) {
                    return false;
                }

                if (double.TryParse(expiresIn, out double seconds) == false) {
                    return false;
                }

                var expires = TimeSpan.FromSeconds(seconds);
                return DateTime.Now.Subtract(creation) > expires;
            }
        }
    }
}
