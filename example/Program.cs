// Does the PriviZa host program's part: creates Funcoes, as the host does over COM, sends through
// FMailSendGrid.EnviaMail with the values from the command line and prints the code it returns;
// then prints an amount in words through Lanvinex.Extensions.
// Usage: Example.exe apiKey from to cc bcc subject body attachments htmlFile signature noCopy amount
using System;
using System.Globalization;
using System.Threading;
using Lanvinex.Extensions;
using PriviZa.UpgradeCustom;

public static class Program
{
    public static void Main(string[] args)
    {
        Thread.CurrentThread.CurrentCulture = new CultureInfo("pt-BR");

        var funcoes = new Funcoes();
        Console.WriteLine(funcoes.FMailSendGrid.EnviaMail(args[0], args[1], args[2], args[3], args[4], args[5], args[6], args[7], args[8], args[9], bool.Parse(args[10])));
        Console.WriteLine(decimal.Parse(args[11]).ToExtense(DecimalExtenseType.Money));
    }
}
