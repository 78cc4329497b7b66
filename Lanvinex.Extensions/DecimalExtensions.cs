/*
 * Turns decimals into text: a dot-separated string, integer and fractional parts parsed from
 * invariant-culture digits, and Brazilian Portuguese words, optionally in reais and centavos.
 * Every ToExtense overload ends in the five-argument one. That overload spells each 3-digit group
 * through IntExtensions.ToExtense and inserts scale words, "e" joiners and unit words. The other
 * overloads only choose the unit words or wrap a sign around it.
 */
using System;
using System.Globalization;

namespace Lanvinex.Extensions
{
    public static class DecimalExtensions
    {
        /// <summary>
        /// Under a culture whose decimal separator is a comma, 1.5m formats as "1,5" and is
        /// returned as "1.5".
        /// </summary>
        public static string ToJSonEncoding(this decimal value)
        {
            return value.ToString().Replace(",",".");
        }

        /// <summary>
        /// The fraction is found by subtracting the integer that ToIntParts returns, so -1.25 gives
        /// -1 and -0.25.
        /// </summary>
        public static void ToIntFractParts(this decimal value, out int partInteger, out decimal partDecimal)
        {
            int pd;
            value.ToIntParts(out partInteger, out pd);
            partDecimal = value - partInteger;
        }

        public static void ToIntParts(this decimal value, out int partInteger, out int partDecimal)
        {
            // Each piece is cut to its first 8 characters, a minus sign included, so it fits an
            // Int32; 12.34 gives 12 and 34, and a value with no fractional digits gives 0 for the
            // fraction.
            int maxLength = 8;
            var str = value.ToString(CultureInfo.InvariantCulture).Split('.');
            partInteger = str[0].Length > 0 ? Convert.ToInt32(str[0].Substring(0, str[0].Length < maxLength ? str[0].Length : maxLength)) : 0;
            partDecimal = str.Length > 1 ? Convert.ToInt32(str[1].Substring(0, str[1].Length < maxLength ? str[1].Length : maxLength)) : 0;
        }

        public static void ToLongParts(this decimal value, out long partInteger, out long partDecimal)
        {
            // Parses the same way as ToIntParts, with a 16-character cut that fits an Int64.
            int maxLength = 16;
            var str = value.ToString(CultureInfo.InvariantCulture).Split('.');
            partInteger = str[0].Length > 0 ? Convert.ToInt64(str[0].Substring(0, str[0].Length < maxLength ? str[0].Length : maxLength)) : 0;
            partDecimal = str.Length > 1 ? Convert.ToInt64(str[1].Substring(0, str[1].Length < maxLength ? str[1].Length : maxLength)) : 0;
        }

        public static string ToExtense(this decimal valor)
        {
            return ToExtense(valor, string.Empty, string.Empty, string.Empty, string.Empty);
        }

        public static string ToExtense(this decimal valor, DecimalExtenseType type)
        {
            // Only Money supplies unit words; any other type spells the bare number.
            return type.Equals(DecimalExtenseType.Money) ? ToExtense(valor, "real", "reais", "centavo", "centavos") : ToExtense(valor);
        }

        public static string ToExtense(this decimal valor, DecimalExtenseType type, string negativePrefix, string negativeSufix)
        {
            // The spelling method rejects values at or below zero, so the sign is removed here and
            // put back as words; -5 as Money with suffix "negativo" gives "cinco reais negativo".
            bool negative = valor < 0;
            var extenso = ToExtense(Math.Abs(valor), type);

            if (negative)
            {
                extenso = (string.IsNullOrEmpty(negativePrefix) ? string.Empty : (negativePrefix.Trim() + " ")) + extenso;
                extenso += string.IsNullOrEmpty(negativeSufix) ? string.Empty : " " + negativeSufix.Trim();
            }

            return extenso;
        }

        public static string ToExtense(this decimal valor, DecimalExtenseType type, string negativeSufix)
        {
            return ToExtense(valor, type, string.Empty, negativeSufix);
        }

        public static string ToExtense(this decimal valor, string inteiroSingular, string inteiroPlural, string fracaoSingular, string fracaoPlural)
        {
            string s_milhar = "mil";
            string s_milhao = "milhão";
            string s_bilhao = "bilhão";
            string s_trilhao = "trilhão";
            string p_milhao = "milhões";
            string p_bilhao = "bilhões";
            string p_trilhao = "trilhões";

            // Zero, negatives and values of one quadrillion or more return this message, which
            // keeps the integer part within the 15 digits formatted below.
            if (valor <= 0 | valor >= 1000000000000000)
            {
                return "valor não suportado.";
            }
            else
            {
                // Fixed layout: 15 zero-padded integer digits at indexes 0-14, the dot at 15, and
                // cents rounded to two places at 16-17; every substring offset below depends on
                // it.
                string valor_string = valor.ToString("000000000000000.00", CultureInfo.InvariantCulture);
                string extenso = "";

                // Passes at 0, 3, 6, 9, 12 and 15 read trillions, billions, millions, thousands,
                // units and cents; at 15 the slice is ".dd", so removing the dot leaves the cents.
                // A zero group spells as empty.
                for (int i = 0; i <= 15; i += 3)
                {
                    extenso += IntExtensions.ToExtense(Convert.ToInt32(valor_string.Substring(i, 3).Replace(".", string.Empty)));

                    // Because extenso accumulates, these branches run once any group so far is
                    // non-zero; a scale word follows only a non-zero group, and " e " follows only
                    // if lower integer digits remain.
                    if (i == 0 & extenso != string.Empty)
                    {
                        if (Convert.ToInt32(valor_string.Substring(0, 3)) == 1)
                            extenso += " " + s_trilhao + (Convert.ToDecimal(valor_string.Substring(3, 12)) > 0 ? " e " : string.Empty);
                        else if (Convert.ToInt32(valor_string.Substring(0, 3)) > 1)
                            extenso += " " + p_trilhao + (Convert.ToDecimal(valor_string.Substring(3, 12)) > 0 ? " e " : string.Empty);
                    }
                    else if (i == 3 & extenso != string.Empty)
                    {
                        if (Convert.ToInt32(valor_string.Substring(3, 3)) == 1)
                            extenso += " " + s_bilhao + (Convert.ToDecimal(valor_string.Substring(6, 9)) > 0 ? " e " : string.Empty);
                        else if (Convert.ToInt32(valor_string.Substring(3, 3)) > 1)
                            extenso += " " + p_bilhao + (Convert.ToDecimal(valor_string.Substring(6, 9)) > 0 ? " e " : string.Empty);
                    }
                    else if (i == 6 & extenso != string.Empty)
                    {
                        if (Convert.ToInt32(valor_string.Substring(6, 3)) == 1)
                            extenso += " " + s_milhao + (Convert.ToDecimal(valor_string.Substring(9, 6)) > 0 ? " e " : string.Empty);
                        else if (Convert.ToInt32(valor_string.Substring(6, 3)) > 1)
                            extenso += " " + p_milhao + (Convert.ToDecimal(valor_string.Substring(9, 6)) > 0 ? " e " : string.Empty);
                    }
                    else if (i == 9 & extenso != string.Empty)
                    {
                        // Thousands always take the singular "mil", so 2000 gives "dois mil".
                        if (Convert.ToInt32(valor_string.Substring(9, 3)) > 0)
                            extenso += " " + s_milhar + (Convert.ToDecimal(valor_string.Substring(12, 3)) > 0 ? " e " : string.Empty);
                    }

                    // An amount ending on a million or billion word takes " de" before the unit
                    // word, so 2000000 as Money gives "dois milhões de reais"; the length check
                    // keeps these trailing substrings in range.
                    if (i == 12)
                    {
                        if (extenso.Length > 8)
                        {
                            if (extenso.Substring(extenso.Length - 6, 6) == s_bilhao | extenso.Substring(extenso.Length - 6, 6) == s_milhao)
                            {
                                extenso += " de";
                            }
                            else if (extenso.Substring(extenso.Length - 7, 7) == p_bilhao | extenso.Substring(extenso.Length - 7, 7) == p_milhao | extenso.Substring(extenso.Length - 8, 7) == p_trilhao)
                            {
                                extenso += " de";
                            }
                            else if (extenso.Substring(extenso.Length - 8, 8) == p_trilhao)
                            {
                                extenso += " de";
                            }
                        }

                        // Below 1, both the integer unit word and the joiner are skipped, so 0.50
                        // as Money gives "cinquenta centavos".
                        if (Convert.ToInt64(valor_string.Substring(0, 15)) == 1)
                        {
                            extenso = extenso + " " + inteiroSingular;
                        }
                        else if (Convert.ToInt64(valor_string.Substring(0, 15)) > 1)
                        {
                            extenso = extenso + " " + inteiroPlural;
                        }

                        if (Convert.ToInt32(valor_string.Substring(16, 2)) > 0 && extenso != string.Empty)
                        {
                            extenso += " e ";
                        }
                    }

                    // The cents words came from the first line of this pass. Traced through,
                    // 1234.56 as Money ends as "um mil e duzentos e trinta e quatro reais e
                    // cinquenta e seis centavos".
                    if (i == 15)
                    {
                        if (Convert.ToInt32(valor_string.Substring(16, 2)) == 1)
                        {
                            extenso = extenso + " " + fracaoSingular;
                        }
                        else if (Convert.ToInt32(valor_string.Substring(16, 2)) > 1)
                        {
                            extenso = extenso + " " + fracaoPlural;
                        }
                    }
                }
                return extenso;
            }
        }
    }
}
