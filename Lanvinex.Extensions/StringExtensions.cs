/*
 * Gathers string helpers used across the program: encoders and decoders for Base64, XML, JSON,
 * RTF, URL and HTML text, tolerant converters to numbers, booleans and dates, regex format checks,
 * and text cleanup for phrases. The numeric, boolean and date converters catch failures and return
 * 0, false or null instead of throwing, while wrappers such as Left, Right and Mid let Substring
 * exceptions through. Several methods build on one another: ToBotPhrase chains RemoveAccents,
 * RemoveQuotes and ToSingleSpaces, and the space and underscore collapsing relies on
 * CountOccurrences and Replicate. The static random field is shared by both Random methods.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace Lanvinex.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// The encoding decides the bytes, so FromBase64 needs the same encoding to get the
        /// original text back.
        /// </summary>
        public static string ToBase64(this string s, Encoding encoding)
        {
            var bytes = encoding.GetBytes(s);
            var base64 = Convert.ToBase64String(bytes);
            return base64;
        }

        public static string FromBase64(this string s, Encoding encoding)
        {
            // Text that is not valid Base64 makes Convert throw a FormatException; no default is
            // returned here.
            var bytes = Convert.FromBase64String(s);
            var text = encoding.GetString(bytes);
            return text;
        }

        public static string FileToBase64(this string s)
        {
            // A null, empty or missing path yields an empty string instead of an exception; the
            // Base64 covers the raw file bytes with no text encoding involved.
            if (!string.IsNullOrEmpty(s) && File.Exists(s))
            {
                var bytes = File.ReadAllBytes(s);
                var base64 = Convert.ToBase64String(bytes);
                return base64;
            }

            return string.Empty;
        }

        public static bool IsBase64(this string str)
        {
            // A cheap length test runs first because Base64 comes in blocks of four characters:
            // "abc=" passes and "abc" is rejected before the regex runs.
            if (str.Trim().Length % 4 != 0)
                return false;

            // Matches zero or more full blocks, then a last block that may end in one or two '='
            // pads, such as "YQ==" or "YWI=". The match runs on the untrimmed string, so
            // surrounding spaces that passed the trimmed length test still fail here.
            var regex = new Regex(@"^([A-Za-z0-9+/]{4})*([A-Za-z0-9+/]{4}|[A-Za-z0-9+/]{3}=|[A-Za-z0-9+/]{2}==)$", RegexOptions.Compiled);

            if (!regex.Match(str).Success)
                return false;

            var encoding = Encoding.UTF8;
            // Decoding is the final check, and any exception thrown while decoding turns into
            // false.
            try
            {
                var bytes = Convert.FromBase64String(str);
                encoding.GetString(bytes);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static int MinorIndexOf(this string s, params string[] values)
        {
            // int.MaxValue is the start value so the first index found always replaces it. The
            // ContainsIn check makes a miss on every value return -1. For "abcdef" with "d", "b",
            // "z": d gives 3, b lowers it to 1, z is not found and skipped, so the result is 1.
            var result = int.MaxValue;

            if (ContainsIn(s, values))
            {
                foreach (var value in values)
                {
                    var i = s.IndexOf(value);
                    result = i > -1 && i < result ? i : result;
                }
            }
            else
                return -1;

            return result;
        }

        public static int IndexOfAfter(this string s, string value, int position)
        {
            // Searches only after position, not at it. For "a,b,c" with "," and position 1, the
            // tail "b,c" finds ',' at 1, which is returned as 1 + 1 + 1 = 3. A position at or past
            // the end returns -1.
            if (position < s.Length)
            {
                var i = s.Substring(position + 1).IndexOf(value);
                if (i > -1)
                    return i + position + 1;
            }

            return -1;
        }

        public static string ToEmptyString(this string s)
        {
            // Null and empty both become a single space, not an empty string.
            if (IsNullOrEmpty(s))
                return " ";
            return s;
        }

        public static string Quoted(this string s)
        {
            return "'" + s + "'";
        }

        public static string QuotedDuple(this string s)
        {
            return "\"" + s + "\"";
        }

        /// <summary>
        /// Left, Right and Mid are thin wrappers over Substring: a count beyond the string's length
        /// throws ArgumentOutOfRangeException instead of being clipped, unlike ToMaxLength and
        /// SubstringLast.
        /// </summary>
        public static string Left(this string s, int count)
        {
            return s.Substring(0, count);
        }

        public static string Right(this string s, int count)
        {
            return s.Substring(s.Length - count, count);
        }

        public static string Mid(this string s, int index, int count)
        {
            return s.Substring(index, count);
        }

        public static int ToInteger(this string s)
        {
            var valueInt = 0;

            // Any parse failure, including null, non-digits or overflow, lands in the catch, where
            // "true" in any case becomes 1 and everything else 0: "42" gives 42, "TRUE" gives 1,
            // "abc" gives 0.
            try
            {
                valueInt = int.Parse(s);
                return valueInt;
            }
            catch
            {
                if (s?.ToLower() == "true")
                    valueInt = 1;
                return valueInt;
            }
        }

        public static bool IsInteger(this string s)
        {
            try
            {
                // Allows an optional leading minus followed only by digits, with no range check,
                // so "99999999999" passes although ToInteger returns 0 for it. Null makes Match
                // throw, and the catch turns that into false.
                var rgx = new Regex("^-[0-9]+$|^[0-9]+$");
                var match = rgx.Match(s);
                return match.Success;
            }
            catch
            {
                return false;
            }
        }

        public static string AddAfter(this string s, string Add)
        {
            return s + Add;
        }

        public static string AddBefore(this string s, string Add)
        {
            return Add + s;
        }

        public static string AddAfterWithSpace(this string s, string Add)
        {
            return s + " " + Add;
        }

        public static string AddBeforeWithSpace(this string s, string Add)
        {
            return Add + " " + s;
        }

        public static string AddWithSpaceBefore(this string s)
        {
            return " " + s;
        }

        public static string AddWithSpaceAfter(this string s)
        {
            return s + " ";
        }

        public static bool IsNaturalNumber(this string s)
        {
            // Applies two tests: no character outside 0-9, and at least one non-zero digit, so
            // "007" is true while "000" and the empty string are false.
            var rgxExceptIntegers = new Regex(@"[^0-9]");
            var rgxAllIntegers = new Regex(@"0*[1-9][0-9]*");
            return !(rgxExceptIntegers.IsMatch(s)) && rgxAllIntegers.IsMatch(s);
        }

        public static bool IsWholeNumber(this string s)
        {
            // Only rejects non-digits, so unlike IsNaturalNumber it accepts "0" and "000", and an
            // empty string also returns true.
            var rgxExcept = new Regex(@"[^0-9]");
            return !rgxExcept.IsMatch(s);
        }

        public static bool IsPositiveNumber(this string s)
        {
            // Applies three tests: only digits and periods, a match that ends in a digit, and no
            // second period. "3.14" and ".5" pass; "5." fails because no digit ends it; "1.2.3"
            // fails on the period count; "0" passes.
            var rgxExceptNumbers = new Regex(@"[^0-9.]");
            var rgxAllNumbers = new Regex(@"^[.][0-9]+$|[0-9]*[.]*[0-9]+$");
            var rgxPeriodCount = new Regex(@"[0-9]*[.][0-9]*[.][0-9]*");
            return !(rgxExceptNumbers.IsMatch(s))
                && rgxAllNumbers.IsMatch(s)
                && !(rgxPeriodCount.IsMatch(s));
        }

        public static bool IsNumber(this string s)
        {
            // Allows only digits, '.' and '-', and a second period or a second minus anywhere
            // rejects the string. The combined pattern then wants '-', '.' or a digit first, then
            // digits, and a digit at the end: "-3.5" and "-.5" pass, while "5-3" fails because its
            // minus is not first.
            var rgxExceptNumbersAndNegative = new Regex(@"[^0-9.-]");
            var rgxPeriodCount = new Regex(@"[0-9]*[.][0-9]*[.][0-9]*");
            var rgxMinusCount = new Regex(@"[0-9]*[-][0-9]*[-][0-9]*");
            var rgxNegativeOrFloat = @"^([-]|[.]|[-.]|[0-9])[0-9]*[.]*[0-9]+$";
            var rgxIntegers = @"^[-]?[0-9]+$";
            var rgxAllNumers = new Regex("(" + rgxNegativeOrFloat + ")|(" + rgxIntegers + ")");
            return
                !(rgxExceptNumbersAndNegative.IsMatch(s))
                && !(rgxPeriodCount.IsMatch(s))
                && !(rgxMinusCount.IsMatch(s))
                && rgxAllNumers.IsMatch(s);
        }

        public static bool IsAlpha(this string s)
        {
            // Accepts ASCII letters only, so accented letters such as 'é' fail; an empty string
            // returns true because nothing in it is rejected. IsAlphaNumeric below follows the
            // same rule with digits added.
            var rgxExceptLetters = new Regex(@"[^a-zA-Z]");
            return !rgxExceptLetters.IsMatch(s);
        }

        public static bool IsAlphaNumeric(this string s)
        {
            var rgxExceptLettersNumbers = new Regex(@"[^a-zA-Z0-9]");
            return !rgxExceptLettersNumbers.IsMatch(s);
        }

        public static bool IsTime(this string s)
        {
            var culture = new CultureInfo("pt-BR");
            try
            {
                // The time must be exactly six digits of hours 00-23, minutes and seconds with no
                // separators: "235959" is true, "23:59:59" and "246000" are false, and null or any
                // parse error gives false.
                DateTime.ParseExact(s, "HHmmss", culture);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static bool IsDateTime(this string s, string format, string cultureInfo = "pt-BR")
        {
            // An unknown culture name makes the CultureInfo constructor throw, and that exception
            // is not caught, unlike text that simply fails to parse.
            var culture = new CultureInfo(cultureInfo);
            DateTime dt;
            return DateTime.TryParseExact(s, format, culture, DateTimeStyles.None, out dt);
        }

        public static string ToMaxLength(this string s, int maxLength)
        {
            // Negative limits and null or empty input give an empty string, and shorter input
            // comes back unchanged. Otherwise the text is cut to the first maxLength characters:
            // ("abcdef", 3) gives "abc", and a limit of 0 gives an empty string.
            if (maxLength < 0 || string.IsNullOrEmpty(s))
                return string.Empty;

            if (s.Length < maxLength)
                return s;

            return s.Substring(0, maxLength);
        }

        public static bool In(this string s, params string[] values)
        {
            return In(s, false, values);
        }

        public static bool In(this string s, bool ignoreCase, params string[] values)
        {
            // Compares whole strings, not substrings; with ignoreCase both sides are lowercased
            // with the current culture first. The first equal value returns true, and an empty
            // values list returns false.
            s = ignoreCase ? s.ToLower() : s;

            foreach (var val in values)
            {
                if (s == (ignoreCase ? val.ToLower() : val))
                    return true;
            }

            return false;
        }

        public static bool Contains(this string s, string value, bool ignoreCase)
        {

            // Lowercases both sides instead of passing a comparison type, so ignoreCase follows
            // the current culture's lowercase rules.
            s = ignoreCase ? s.ToLower() : s;
            return s.Contains(ignoreCase ? value.ToLower() : value);
        }

        public static bool ContainsIn(this string s, params string[] values)
        {
            return ContainsIn(s, false, values);
        }

        public static bool ContainsIn(this string s, bool ignoreCase, params string[] values)
        {
            // Returns true when any value occurs anywhere inside s; the order of values does not
            // change the result.
            s = ignoreCase ? s.ToLower() : s;

            foreach (var val in values)
            {
                if (s.Contains(ignoreCase ? val.ToLower() : val))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// As an extension method it can be called on a null reference:
        /// ((string)null).IsNullOrEmpty() returns true.
        /// </summary>
        public static bool IsNullOrEmpty(this string s)
        {
            try
            {
                return string.IsNullOrEmpty(s);
            }
            catch
            {
                return true;
            }
        }

        public static bool IsNullOrWhiteSpace(this string s)
        {
            try
            {
                // Trim removes every whitespace character, so text holding only tabs or line
                // breaks counts as blank, not just spaces.
                return string.IsNullOrEmpty(s) || s.Trim() == string.Empty;
            }
            catch
            {
                return true;
            }
        }

        public static bool IsDate(this string s)
        {
            try
            {
                DateTime dt;
                // Parses with the current culture, so the same text can be a date under one
                // culture setting and not under another.
                return DateTime.TryParse(s, out dt);
            }
            catch
            {
                return false;
            }
        }

        public static DateTime? ToDate(this string s)
        {
            try
            {
                // Any parse failure, null included, becomes null instead of an exception.
                return DateTime.Parse(s);
            }
            catch
            {
                return null;
            }
        }

        public static DateTime? ToDateExact(this string s)
        {
            try
            {
                // Tries each pattern in DateTimeExtensions.Rfc822DateTimePatterns with the
                // invariant culture. AdjustToUniversal converts a parsed offset to UTC, and text
                // matching no pattern returns null.
                return DateTime.ParseExact(s, DateTimeExtensions.Rfc822DateTimePatterns, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Converte caracteres proiba para string válidos para XML
        /// </summary>
        public static string ToXmlEncoding(this string s)
        {
              // '&' must be replaced first; done later, it would also hit the '&' of each entity
              // just inserted, turning "&lt;" into "&amp;lt;". For example, "a<b&c" gives
              // "a&lt;b&amp;c".
              return s.Replace("&", "&amp;")
                    .Replace("<", "&lt;")
                    .Replace(">", "&gt;")
                    .Replace("\"", "&quot;")
                    .Replace("'", "&apos;");
        }
        
        /// <summary>
        ///     Converte caracteres proiba para string válidos para JSon
        /// </summary>
        public static string ToJsonEncoding(this string s)
        {
            // Backslashes are doubled first so that the backslashes added before quotes are not
            // doubled again. Only '\n' among control characters is escaped, and say "hi" becomes
            // say \"hi\".
            return s.Replace("\\", "\\\\")
                    .Replace("\"", "\\\"")
                    .Replace("\n", "\\n");
        }

        /// <summary>
        /// Unescapes in three phases. First, an escaped backslash followed by b, f, n, r or t is
        /// swapped for a U+001B marker plus the letter, so it cannot be read as a control escape.
        /// Then \", \\ and \/ are unescaped, \n becomes Environment.NewLine, and \b, \f, \r and \t
        /// are dropped. Last, the markers turn back into a literal backslash and letter, so
        /// a\nb\\nc gives a, a newline, then b\nc with a real backslash.
        /// </summary>
        public static string FromJSonEncoding(this string json, bool unicode)
        {
            //escape base
            json = json.Replace("\\\\b", '\x001b' + "b");
            json = json.Replace("\\\\f", '\x001b' + "f");
            json = json.Replace("\\\\n", '\x001b' + "n");
            json = json.Replace("\\\\r", '\x001b' + "r");
            json = json.Replace("\\\\t", '\x001b' + "t");
            json = json.Replace("\\\"", "\"");
            json = json.Replace("\\\\", "\\");
            json = json.Replace("\\/", "/");

            json = json.Replace("\\b", string.Empty);
            json = json.Replace("\\f", string.Empty);
            json = json.Replace("\\n", Environment.NewLine);
            json = json.Replace("\\r", string.Empty);
            json = json.Replace("\\t", string.Empty);

            // Restores each protected pair as a literal backslash plus letter, after the drop and
            // newline steps have already run, so those steps cannot touch it.
            json = json.Replace('\x001b' + "b", "\\b");
            json = json.Replace('\x001b' + "f", "\\f");
            json = json.Replace('\x001b' + "n", "\\n");
            json = json.Replace('\x001b' + "r", "\\r");
            json = json.Replace('\x001b' + "t", "\\t");

            //escape Unicode
            if (unicode)
            {
                for (var i = 0; i <= 255; i++)
                {
                    string c = ((char)i).ToString();
                    string u = @"\u" + string.Format("{0:x}", i).PadLeft(4, '0');
                    json = json.Replace(u, c);
                }

                //escape Unicode - Symbols and Punctuation
                for (var i = 938; i <= 1027; i++)
                {
                    var c = @"\u" + string.Format("{0:x}", i).PadLeft(4, '0');
                    json = json.Replace(c, string.Empty);
                }

                for (var i = 8218; i <= 8223; i++)
                {
                    var c = @"\u" + string.Format("{0:x}", i).PadLeft(4, '0');
                    json = json.Replace(c, string.Empty);
                }

                json = json.Replace(@"\u2014", string.Empty);
            }

            return json;
        }
        
        /// <param name="unicode">Escape Unicode - Converte caracteres latin1 para unicode</param>
        public static string ToJsonEncoding(this string json, bool unicode)
        {
            //Exemplo: \u00da
            json = json.Replace("\\", "\\\\");
            json = json.Replace("\"", "\\\"");
            json = json.Replace("/", "\\/");
            
            json = json.Replace(Environment.NewLine, "\\n");

            //escape do latin1 para unicode
            if (unicode)
            {
                for (var i = 0; i <= 255; i++)
                {
                    if (!(i >= 0x20 && i <= 0x7e))
                    {
                        string c = ((char)i).ToString();
                        string u = @"\u" + string.Format("{0:x}", i).PadLeft(4, '0');
                        json = json.Replace(c, u);
                    }
                }
            }

            return json;
        }

        /// <summary>
        /// Each character goes through PutRtfChar, so the output can be longer than the input: a
        /// plain letter stays one character, while 'é' becomes four.
        /// </summary>
        public static string ToRtfEncoding(this string str)
        {
            var sb = new StringBuilder();
            foreach (var ch in str)
                PutRtfChar(ch, sb);
            return sb.ToString();
        }

        private static string PutRtfHexChar(char CurChar)
        {
            const string Hex = "0123456789abcdef";

            // Splits the low byte into two nibbles that index into Hex: 0xE9 gives 14 and 9, so
            // "e9". Only characters up to 0xFF reach this from PutRtfChar.
            char HighChar = (char)((CurChar & 0xF0) >> 4);
            char LowChar = (char)(CurChar & 0x0F);

            return Hex[HighChar] + Hex[LowChar].ToString();
        }

        private static string PutRtfSpecialChar(char CurChar)
        {
            // Builds the RTF hex escape of backslash, apostrophe and two hex digits, such as \'e9
            // for 'é'; a capacity of 4 is exactly that length.
            var sb = new StringBuilder(4);
            sb.Append('\\');
            sb.Append('\'');
            sb.Append(PutRtfHexChar(CurChar));
            return sb.ToString();
        }

        private static void PutRtfChar(char CurChar, StringBuilder output)
        {
            // ASCII below 0x80 passes through, except backslash and braces, which get a backslash
            // in front. Characters 0x80-0xFF become hex escapes, and anything above 0xFF is
            // appended unchanged.
            if ((CurChar >= 0) && (CurChar <= 0xFF))
            {
                if (CurChar < 0x80)
                    output.Append(CurChar.In('\\', '{', '}') ? "\\" + CurChar : CurChar.ToString());
                else
                    output.Append(PutRtfSpecialChar(CurChar));
            }
            else
                output.Append(CurChar);
        }

        /// <summary>
        /// Torna a url escapada (codificada) para uso na web sem problemas ( Usado para requisicões http/https )
        /// Faz o mesmo que Escape(), porém utilizando o método EscapeDataString recomendado pela Microsoft.
        /// </summary>
        public static string ToUriEscape(this string s)
        {
            // EscapeDataString encodes a space as %20 and reserved characters such as '/', '?' and
            // '&' as percent codes. HttpUtility.UrlEncode in ToUrlEncoding encodes a space as '+'
            // instead.
            return Uri.EscapeDataString(s);
        }

        /// <summary>
        /// Dessescapa (decodifica) uma url.
        /// </summary>
        public static string FromUriEscape(this string s)
        {
            // UnescapeDataString leaves '+' as '+', while FromUrlEncoding turns '+' into a space,
            // so each decoder matches only its own encoder.
            return Uri.UnescapeDataString(s);
        }

        /// <summary>
        /// Torna a url escapada (codificada) para uso na web sem problemas ( Usado para requisicões http/https )
        /// </summary>
        public static string ToUrlEncoding(this string s)
        {
            return HttpUtility.UrlEncode(s);
        }

        /// <summary>
        /// Dessescapa (decodifica) uma url. 
        /// </summary>
        public static string FromUrlEncoding(this string s)
        {
            return HttpUtility.UrlDecode(s);
        }

        public static string ToHtmlEncoding(this string s)
        {
            return HttpUtility.HtmlEncode(s);
        }

        public static string FromHtmlEncoding(this string s)
        {
            return HttpUtility.HtmlDecode(s);
        }

        public static decimal ToDecimal(this string s)
        {
            try
            {
                // Parses with the current culture's separators, and any failure, null included,
                // gives 0. A zero result therefore cannot tell a real zero from bad input.
                return decimal.Parse(s, CultureInfo.CurrentCulture);
            }
            catch
            {
                return decimal.Zero;
            }
        }

        public static decimal ToDecimalFromJSonEncoding(this string s)
        {
            try
            {
                // Commas are deleted before parsing with the invariant culture, so they act as
                // group separators: "1,234.56" becomes 1234.56. Any failure gives 0.
                return Convert.ToDecimal(s.Replace(",", string.Empty), CultureInfo.InvariantCulture);
            }
            catch
            {
                return decimal.Zero;
            }
        }

        /// <summary>
        /// Uses the same current-culture parsing and 0 fallback as ToDecimal; ToFloat below does
        /// the same for float.
        /// </summary>
        public static double ToDouble(this string s)
        {
            try
            {
                return double.Parse(s, CultureInfo.CurrentCulture);
            }
            catch
            {
                return 0;
            }
        }

        public static float ToFloat(this string s)
        {
            try
            {
                return float.Parse(s, CultureInfo.CurrentCulture);
            }
            catch
            {
                return 0;
            }
        }

        public static short ToInt16(this string s)
        {
            try
            {
                // Null or empty returns 0 before conversion, so the catch can call ToLower without
                // a null check. A failed or overflowing conversion gives 1 for "true" in any case
                // and 0 otherwise: "40000" overflows short and gives 0.
                if (IsNullOrEmpty(s))
                    return 0;
                return Convert.ToInt16(s);
            }
            catch
            {
                return (short)(s.ToLower() == "true" ? 1 : 0);
            }
        }

        public static long ToInt64(this string s)
        {
            try
            {
                // Follows the same rules as ToInt16 over the long range.
                if (IsNullOrEmpty(s))
                    return 0;
                return Convert.ToInt64(s);
            }
            catch
            {
                return s.ToLower() == "true" ? 1 : 0;
            }
        }

        public static bool ToBool(this string s)
        {
            try
            {
                // The 0 and 1 tests trim first, but TRUE and FALSE are compared untrimmed and
                // case-insensitively, so " 1 " is true while " true " falls through to false. Any
                // unrecognised text also returns false.
                if (IsNullOrEmpty(s) || s.Trim() == "0" || s.ToUpper() == "FALSE")
                    return false;
                if (s.ToUpper() == "TRUE" || s.Trim() == "1")
                    return true;

                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static int StringHourToSeconds(this string hour)
        {
            try
            {
                // Colons are removed, then the first two digits are hours, the next two minutes
                // and the rest seconds. "01:30:15" becomes "013015", so 1 * 3600 + 30 * 60 + 15 =
                // 5415. "0130" gives 5400 because an empty seconds part converts to 0, and fewer
                // than four characters make Substring throw, which returns 0.
                hour = hour.Contains(":") ? hour.Replace(":", string.Empty) : hour;
                int hour_sec = (hour.Substring(0, 2)).ToInteger() * 3600;
                int min_sec = (hour.Substring(2, 2)).ToInteger() * 60;
                int sec_sec = (hour.Substring(4)).ToInteger();
                return hour_sec + min_sec + sec_sec;
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Retorna um string repetida várias vezes
        /// </summary>
        public static string Replicate(this string s, int count)
        {
            var result = string.Empty;

            // A count of zero or less gives an empty string; ("ab", 3) gives "ababab".
            if (count > 0)
                for (int i = 1; i <= count; i++)
                    result += s;

            return result;
        }

        /// <summary>
        /// Conta as ocorrências de um caractere especifíco em um string.
        /// </summary>
        public static int CountOccurrences(this string s, char caractere)
        {
            // Counts by deleting every instance and comparing lengths: "a_b_c" with '_' drops from
            // 5 to 3 characters, so the result is 2.
            var tempSentenca = s.Replace(caractere.ToString(), string.Empty);
            int qtd = s.Length - tempSentenca.Length;
            return qtd;
        }

        public static string ToBotPhrase(this string s)
        {
            // Lowercases first, then removes accents and quotes and collapses spaces: "  Olá
            // 'Mundo' " becomes "ola mundo".
            return s.ToLower()
                    .RemoveAccents()
                    .RemoveQuotes()
                    .ToSingleSpaces()
                    .Trim();
        }

        public static string ToSpeechPhrase(this string s)
        {
            // Line breaks and hyphens become spaces before filtering, so the words they separated
            // stay apart. Quotes are dropped, and after that only letters, digits and spaces
            // survive.
            s = s.Replace(Environment.NewLine, " ").Replace("-", " ");

            s = s.RemoveQuotes();

            var sb = new StringBuilder();
            for (var i = 0; i < s.Length; i++)
            {
                if (char.IsLetter(s[i])
                    || char.IsNumber(s[i])
                    || s[i].Equals(' '))
                {
                    sb.Append(s[i]);
                }
            }

            var result = sb.ToString().ToLower();
            // Spaces become underscores and runs are then collapsed: "Olá - mundo!" filters to
            // "olá   mundo", then becomes "olá___mundo", then "olá_mundo".
            result = result.Trim()
                            .Replace(" ", "_");

            // The loop starts at the total underscore count and counts down, so each run is
            // replaced whole when i reaches its length. Counting upward, the pass for "__" would
            // turn a run of four into "__" and leave it there.
            for (int i = result.CountOccurrences('_'); i >= 1; i--)
                result = result.Replace("_".Replicate(i), "_");

            return result;
        }

        public static string ToSynthesizerPhrase(this string s)
        {
            s = s.Replace("-", " ");

            // Besides letters, digits and spaces, carriage returns, line feeds and . , ; : survive
            // the filter. The result is lowercased and then collapsed by ToSingleSpaces, which
            // also trims.
            var speechChars = new[] { '\r', '\n', '.', ',', ';', ':' };

            var sb = new StringBuilder();
            for (var i = 0; i < s.Length; i++)
            {
                if (char.IsLetter(s[i])
                    || char.IsNumber(s[i])
                    || s[i].Equals(' ')
                    || s[i].In(speechChars))
                {
                    sb.Append(s[i]);
                }
            }

            var result = sb.ToString()
                            .ToLower()
                            .ToSingleSpaces();

            return result;
        }

        public static string ToSingleSpaces(this string s)
        {
            // Uses the same countdown collapse as ToSpeechPhrase, applied to spaces: "a   b  c"
            // has 5 spaces, passes 5 and 4 find nothing, 3 gives "a b  c" and 2 gives "a b c".
            // Only ' ' is collapsed, and tabs stay.
            for (int i = s.CountOccurrences(' '); i >= 1; i--)
                s = s.Replace(" ".Replicate(i), " ");
            return s.Trim();
        }

        public static string Reverse(this string s)
        {
            var charArray = s.ToCharArray();
            Array.Reverse(charArray);
            return new string(charArray);
        }

        /// <summary>
        /// One shared generator is seeded from the current ticks cut to int, so successive Random
        /// calls continue one sequence instead of reseeding each time.
        /// </summary>
        private static readonly Random random = new Random((int)DateTime.Now.Ticks);

        /// <summary>
        /// The string this is called on is ignored; only size matters.
        /// </summary>
        public static string Random(this string s, int size)
        {
            return Random(size);
        }

        public static string Random(int size)
        {

            var builder = new StringBuilder();
            char ch;
            for (int i = 0; i < size; i++)
            {
                // 26 * NextDouble() lies in [0, 26), so adding 65 and flooring gives 65-90, the
                // codes of 'A' to 'Z'. A size of 0 or below yields an empty string.
                ch = Convert.ToChar(Convert.ToInt32(Math.Floor(26 * random.NextDouble() + 65)));
                builder.Append(ch);
            }
            return builder.ToString();

        }

        public static string ReplaceIfEnd(this string s, string end, string newEnd)
        {
            // Only a trailing match is replaced: ("file.txt", ".txt", ".csv") gives "file.csv",
            // and a string without that ending comes back unchanged.
            if (s.EndsWith(end))
                return s.Substring(0, s.Length - end.Length) + newEnd;
            return s;
        }

        public static string ReplaceIfStart(this string s, string start, string newStart)
        {
            if (s.StartsWith(start))
                return newStart + s.Substring(start.Length);
            return s;
        }

        public static string SubstringLast(this string s, int length)
        {
            // A zero or negative length gives an empty string, a length beyond the string gives
            // the whole string, and ("abcdef", 2) gives "ef".
            if (length <= 0)
                return string.Empty;

            if (s.Length < length)
                return s;

            return s.Substring(s.Length - length);
        }

        public static string ToUpperFirst(this string s)
        {
            // Everything after the first character is lowercased too, so "hELLO" becomes "Hello";
            // null and empty pass through.
            if (!string.IsNullOrEmpty(s))
                return s.Substring(0, 1).ToUpper() + (s.Length > 1 ? s.Substring(1).ToLower() : string.Empty);
            return s;
        }

        public static string ToUpperFirstLetterWord(this string s, int minLetterLength)
        {
            // Splits on single spaces, so double spaces yield empty words that are kept and the
            // spacing survives. With several words, only those longer than minLetterLength go
            // through ToUpperFirst: ("river of STONE", 2) gives "River of Stone". A single word is
            // always capitalised, whatever its length.
            var words = s.Split(' ');

            if (words.Length > 1)
            {
                s = string.Empty;
                for (int i = 0; i < words.Length; i++)
                    s += (i.Equals(0) ? string.Empty : " ") + (words[i].Length > minLetterLength ? words[i].ToUpperFirst() : words[i]);

                return s;
            }

            return s.ToUpperFirst();
        }

        public static string[] Split(this string s, string str)
        {
            return Split(s, str, StringSplitOptions.None);
        }

        public static string[] Split(this string s, string str, StringSplitOptions options)
        {
            return s.Split(new[] { str }, options);
        }

        public static bool StartsWithIn(this string s, params string[] values)
        {
            return StartsWithIn(s, false, values);
        }

        public static bool StartsWithIn(this string s, bool ignoreCase, params string[] values)
        {
            string child;
            return StartsWithIn(s, ignoreCase, out child, values);
        }

        public static bool StartsWithIn(this string s, out string matchValue, params string[] values)
        {
            return StartsWithIn(s, false, out matchValue, values);
        }

        /// <summary>
        /// Values are tried in order and the first prefix wins. matchValue gets the value as
        /// passed, not lowercased, so "abcdef" with "ab", "abc" reports "ab"; when nothing matches,
        /// matchValue is set to empty.
        /// </summary>
        public static bool StartsWithIn(this string s, bool ignoreCase, out string matchValue, params string[] values)
        {
            s = ignoreCase ? s.ToLower() : s;
            foreach (var val in values)
            {
                if (s.StartsWith(ignoreCase ? val.ToLower() : val))
                {
                    matchValue = val;
                    return true;
                }
            }

            matchValue = string.Empty;
            return false;
        }

        public static bool EndsWithIn(this string s, params string[] values)
        {
            string child;
            return EndsWithIn(s, out child, values);
        }

        /// <summary>
        /// Follows the same first-match rule as StartsWithIn, but the comparison is always
        /// case-sensitive.
        /// </summary>
        public static bool EndsWithIn(this string s, out string matchValue, params string[] values)
        {
            foreach (var val in values)
            {
                if (s.EndsWith(val))
                {
                    matchValue = val;
                    return true;
                }
            }

            matchValue = string.Empty;
            return false;
        }

        public static string TrimAll(this string s)
        {
            // Removes every space character, inner ones included; Trim also drops other whitespace
            // at the ends, but inner tabs remain. " a b " gives "ab".
            if (!string.IsNullOrEmpty(s))
                return s.Trim().Replace(" ", string.Empty);
            return s;
        }

        public static string ToCsv(this string[] s, char comma, bool skipEmpty)
        {
            var result = string.Empty;
            var commaValue = string.Empty;

            foreach (var str in s)
            {
                // With skipEmpty, entries that are empty or whitespace after Trim are left out.
                // The separator is set only after the first kept entry, so no separator comes
                // first: ["a", " ", "b"] with ';' gives "a;b".
                if ((skipEmpty && !string.IsNullOrEmpty(str.Trim()))
                    || !skipEmpty)
                {
                    result = result + commaValue + str;
                    commaValue = comma.ToString();
                }
            }

            return result;
        }

        public static string[] Distinct(this string[] s)
        {
            return s.ToList().Distinct().ToArray();
        }

        public static string[] Distinct(this string[] s, out string[] removedItems)
        {
            // Calls the overload above, then counts each remaining value in the original array;
            // values found more than once appear once each in removedItems. ["a","b","a","c","b"]
            // returns ["a","b","c"] with removedItems ["a","b"].
            var valuesDistinct = s.Distinct();

            var valuesRepeat = new List<string>();
            foreach (var value in valuesDistinct)
            {
                if ((s.ToList().Count(c => c.Equals(value)) > 1))
                {
                    if (!valuesRepeat.Contains(value))
                        valuesRepeat.Add(value);
                }
            }

            removedItems = valuesRepeat.ToArray();

            return valuesDistinct;
        }

        public static string[] RemoveAccents(this string[] s)
        {
            // Changes the array in place and returns that same array, so the caller's array
            // changes too.
            for (int i = 0; i < s.Length; i++)
            {
                s[i] = RemoveAccents(s[i]);
            }
            return s;
        }

        public static string RemoveAccents(this string text)
        {
            // FormD splits accented letters into a base letter plus combining marks. Dropping the
            // NonSpacingMark characters and recomposing with FormC leaves the base letters, so
            // "ação" becomes "acao".
            var normalisedString = text.Normalize(NormalizationForm.FormD);

            var stringBuilder = new StringBuilder();
            foreach (var c in normalisedString)
            {
                var unicodeCategory = CharUnicodeInfo.GetUnicodeCategory(c);

                if (unicodeCategory != UnicodeCategory.NonSpacingMark)
                    stringBuilder.Append(c);
            }

            return
                stringBuilder.ToString().Normalize(NormalizationForm.FormC);
        }

        public static string RemoveSingleQuotes(this string str)
        {
            return str.Replace("'", string.Empty);
        }

        public static string RemoveDupleQuotes(this string str)
        {
            return str.Replace("\"", string.Empty);
        }

        public static string RemoveQuotes(this string str)
        {
            return str.RemoveDupleQuotes()
                        .RemoveSingleQuotes();
        }

        public static string RemoveSymbols(this string str, bool preserveLineBreak = false)
        {
            // Deletes the control characters 0x00-0x1F; with preserveLineBreak, LF and CR are kept
            // but tabs are still removed.
            for (int i = 0x0; i < 0x20; i++)
            {
                if (!preserveLineBreak
                    || (preserveLineBreak && !i.In(0xA, 0xD)))
                {
                    str = str.Replace(((char)i).ToString(), string.Empty);
                }
            }

            // Then strips the characters listed below; the ASCII ' and " are not among them, and
            // RemoveQuotes handles those.
            str = str.Replace('«'.ToString(), string.Empty)
                        .Replace('‘'.ToString(), string.Empty)
                        .Replace('’'.ToString(), string.Empty)
                        .Replace('‛'.ToString(), string.Empty)
                        .Replace('“'.ToString(), string.Empty)
                        .Replace('”'.ToString(), string.Empty)
                        .Replace('‟'.ToString(), string.Empty)
                        .Replace('‹'.ToString(), string.Empty)
                        .Replace('›'.ToString(), string.Empty)
                        .Replace('⸂'.ToString(), string.Empty)
                        .Replace('⸄'.ToString(), string.Empty)
                        .Replace('⸉'.ToString(), string.Empty)
                        .Replace('⸌'.ToString(), string.Empty)
                        .Replace('⸜'.ToString(), string.Empty)
                        .Replace('⸠'.ToString(), string.Empty);

            return str;
        }

        public static string RemovePunctuation(this string s)
        {
            var sb = new StringBuilder();

            foreach (var c in s)
            {
                // char.IsPunctuation covers marks such as . , ! ? - and quotes, but not symbols
                // such as + or $, which stay.
                if (!char.IsPunctuation(c))
                    sb.Append(c);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Always "\r\n", whatever Environment.NewLine is; the JSON and speech methods use
        /// Environment.NewLine instead.
        /// </summary>
        public static string CrLf { get { return Cr + Lf; } }

        public static string Cr { get { return '\r'.ToString(); } }

        public static string Lf { get { return '\n'.ToString(); } }

        public static string AddCrLfBefore(this string s)
        {
            return CrLf + s;
        }

        public static string AddCrLfAfter(this string s)
        {
            return s + CrLf;
        }
    }
}
