/*
 * Sends mail through Funcoes against the server from the shared "mail" fixture and checks the
 * result code and the recipients that arrive.
 */
using PriviZa.UpgradeCustom;
using Xunit;

namespace Lanvinex.Tests
{
    /// <summary>
    /// The collection shares one MailServerFixture, so the server starts only once.
    /// </summary>
    [Collection("mail")]
    public class FuncoesTests
    {
        private readonly MailServerFixture mail;

        public FuncoesTests(MailServerFixture mail)
        {
            this.mail = mail;
        }

        [Fact]
        public void EnviaMailDelivers()
        {
            var funcoes = new Funcoes();

            Assert.Equal("MSG0", funcoes.FMailSendGrid.EnviaMail("chave", "loja@example.com", "ana@example.com;bia@example.com", "", "", "Pedido 10", "Seu pedido saiu", "", "", "Loja", true));
            var received = mail.Last("Pedido 10");
            // The To list is split on ';' into separate recipients.
            Assert.Equal(new[] { "ana@example.com", "bia@example.com" }, received.To);
            Assert.Empty(received.Bcc);
            // A send with no recipients returns MSG1 instead of MSG0.
            Assert.Equal("MSG1", funcoes.FMailSendGrid.EnviaMail("chave", "loja@example.com", "", "", "", "Pedido 11", "corpo", "", "", "", true));
        }
    }
}
