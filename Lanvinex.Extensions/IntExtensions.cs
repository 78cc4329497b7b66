/*
 * Small integer helpers: an inclusive range test, a membership test, and spelling of positive
 * numbers in Brazilian Portuguese words. Spelling handles 1 to 999 here digit by digit and hands
 * 1000 or more to the decimal ToExtense. That method spells each 3-digit group back through this
 * one, so the two call each other only with groups below 1000.
 */
using System;

namespace Lanvinex.Extensions
{
    public static class IntExtensions
    {
        /// <summary>
        /// Determina se o valor está entre determinados valores
        /// </summary>
        /// <param name="i">Valor a ser validado</param>
        /// <param name="initial">Valor inicial</param>
        /// <param name="final">Valor final</param>
        /// <returns>TRUE - Está no intervalo; FALSE - Não está no intervalo</returns>
        public static bool Between(this int i, int initial, int final)
        {
            // Both ends are inclusive, and when initial exceeds final no value qualifies:
            // 5.Between(3, 5) is true and 5.Between(6, 3) is false.
            return (i >= initial && i <= final);
        }

        /// <summary>
        /// Determina se um valor se encontra em uma lista de valores
        /// </summary>
        /// <param name="i">Valor a ser comparado</param>
        /// <param name="values">Valores</param>
        /// <returns>TRUE - Encontrado; FALSE - Não encontrado</returns>
        public static bool In(this int i, params int[] values)
        {
            // A linear scan that stops at the first match; an empty values list gives false.
            foreach (var value in values)
                if (i == value)
                    return true;
            return false;
        }

        /// <summary>
        /// Altera um valor numérico para extenso
        /// </summary>
        /// <param name="valor">Valor</param>
        /// <returns>Extenso</returns>
        public static string ToExtense(this int valor)
        {
            // Zero and negatives spell as empty text, which the decimal spelling relies on to skip
            // zero groups.
            if (valor <= 0)
                return string.Empty;

            // Larger values use the decimal spelling with no unit words. Trim removes the trailing
            // space left before the empty unit word, so 2000 gives "dois mil".
            if (valor >= 1000)
                return ((decimal)valor).ToExtense().Trim();

            var saida = string.Empty;

            if (valor > 0 & valor < 1)
                valor *= 100;

            // Padding to three digits fixes the hundreds, tens and units positions, so 7 becomes
            // "007".
            var s_valor = valor.ToString("000");
            var centena = Convert.ToInt32(s_valor.Substring(0, 1));
            var dezena = Convert.ToInt32(s_valor.Substring(1, 1));
            var unidade = Convert.ToInt32(s_valor.Substring(2, 1));

            // 100 alone is "cem", but with lower digits it becomes "cento", as in 105 "cento e
            // cinco".
            if (centena == 1)
                saida += (dezena + unidade == 0 ? "cem" : "cento");
            else if (centena == 2)
                saida += "duzentos";
            else if (centena == 3)
                saida += "trezentos";
            else if (centena == 4)
                saida += "quatrocentos";
            else if (centena == 5)
                saida += "quinhentos";
            else if (centena == 6)
                saida += "seiscentos";
            else if (centena == 7)
                saida += "setecentos";
            else if (centena == 8)
                saida += "oitocentos";
            else if (centena == 9)
                saida += "novecentos";

            // Tens join a preceding hundreds word with " e ". A tens digit of 1 selects a word for
            // 10 to 19 that already includes the units.
            if (dezena == 1)
            {
                if (unidade == 0)
                    saida += (centena > 0 ? " e " : string.Empty) + "dez";
                else if (unidade == 1)
                    saida += (centena > 0 ? " e " : string.Empty) + "onze";
                else if (unidade == 2)
                    saida += (centena > 0 ? " e " : string.Empty) + "doze";
                else if (unidade == 3)
                    saida += (centena > 0 ? " e " : string.Empty) + "treze";
                else if (unidade == 4)
                    saida += (centena > 0 ? " e " : string.Empty) + "quatorze";
                else if (unidade == 5)
                    saida += (centena > 0 ? " e " : string.Empty) + "quinze";
                else if (unidade == 6)
                    saida += (centena > 0 ? " e " : string.Empty) + "dezesseis";
                else if (unidade == 7)
                    saida += (centena > 0 ? " e " : string.Empty) + "dezessete";
                else if (unidade == 8)
                    saida += (centena > 0 ? " e " : string.Empty) + "dezoito";
                else if (unidade == 9)
                    saida += (centena > 0 ? " e " : string.Empty) + "dezenove";
            }
            else if (dezena == 2)
                saida += (centena > 0 ? " e " : string.Empty) + "vinte";
            else if (dezena == 3)
                saida += (centena > 0 ? " e " : string.Empty) + "trinta";
            else if (dezena == 4)
                saida += (centena > 0 ? " e " : string.Empty) + "quarenta";
            else if (dezena == 5)
                saida += (centena > 0 ? " e " : string.Empty) + "cinquenta";
            else if (dezena == 6)
                saida += (centena > 0 ? " e " : string.Empty) + "sessenta";
            else if (dezena == 7)
                saida += (centena > 0 ? " e " : string.Empty) + "setenta";
            else if (dezena == 8)
                saida += (centena > 0 ? " e " : string.Empty) + "oitenta";
            else if (dezena == 9)
                saida += (centena > 0 ? " e " : string.Empty) + "noventa";

            // Units join with " e " only when something comes before them and the tens digit is
            // not 1. So 21 gives "vinte e um", 300 stays "trezentos", and 115 gives "cento e
            // quinze" with no separate units word.
            if (s_valor.Substring(1, 1) != "1" & unidade != 0 & saida != string.Empty)
                saida += " e ";

            // With a tens digit of 1, the teen word above has already spelled the units.
            if (s_valor.Substring(1, 1) != "1")
            {
                if (unidade == 1)
                    saida += "um";
                else if (unidade == 2)
                    saida += "dois";
                else if (unidade == 3)
                    saida += "três";
                else if (unidade == 4)
                    saida += "quatro";
                else if (unidade == 5)
                    saida += "cinco";
                else if (unidade == 6)
                    saida += "seis";
                else if (unidade == 7)
                    saida += "sete";
                else if (unidade == 8)
                    saida += "oito";
                else if (unidade == 9)
                    saida += "nove";
            }

            // 234 returns "duzentos e trinta e quatro".
            return saida;
        }
    }
}
