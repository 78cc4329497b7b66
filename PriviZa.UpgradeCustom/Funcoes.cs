/*
 * Exposes to COM a mail sender reached through FMailSendGrid, whose EnviaMail hands its eleven
 * arguments, in order, to a new SendGrid object's SendEmail and returns that string.
 */
using System;
using System.Runtime.InteropServices;

namespace PriviZa.UpgradeCustom
{
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("B47BAD08-3A8A-4DC5-B13B-D0F4489258C1")]
    public class Funcoes
    {
        public Funcoes()
        {
            // Set here so the property is not null until a caller assigns through the public
            // setter.
            FMailSendGrid = new DLL_MailSendGrid();
        }

        [ComVisible(true)]
        public DLL_MailSendGrid FMailSendGrid { get; set; }

        [ClassInterface(ClassInterfaceType.AutoDual)]
        public class DLL_MailSendGrid
        {
            [ComVisible(true)]
            public String EnviaMail(string p_ApiKey, string p_Remetente, string p_Para, string p_Cc, string p_Cco, string p_Assunto, string p_Corpo, string p_Anexos, string p_ArquivoHtml, string p_AutoAssinatura, bool p_NaoEnviarCopia)
            {
                // No state is kept between sends.
                return new Lanvinex.WebServices.Apis.UpgradeCustom.SendGrid().SendEmail(p_ApiKey, p_Remetente, p_Para, p_Cc, p_Cco, p_Assunto, p_Corpo, p_Anexos, p_ArquivoHtml, p_AutoAssinatura, p_NaoEnviarCopia);
            }
        }

    }
}
