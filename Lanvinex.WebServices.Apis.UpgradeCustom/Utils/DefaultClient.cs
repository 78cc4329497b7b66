using System.Net;

namespace Lanvinex.Utils.Mail {
    public class DefaultClient {
        /// <summary>Habilita o TLS 1.2 exigido pelos serviços de e-mail.</summary>
        public void CheckSecurityProtocols() {
            // OR keeps the protocols already enabled; the setting is process-wide.
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
        }
    }
}
