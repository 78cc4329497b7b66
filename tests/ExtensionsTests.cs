/*
 * Checks the string, number, date, encoding, path, expression and process extensions through their
 * public results. Many of the expected strings depend on pt-BR formatting, so the culture is set
 * for each test. Where a test switches to en-US to show that a result does not depend on culture,
 * it switches back to pt-BR before it ends. The process test starts a real external process and
 * kills it in a finally block.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using Lanvinex.Extensions;
using Xunit;

namespace Lanvinex.Tests
{
    public class ExtensionsTests
    {
        public ExtensionsTests()
        {
            // xUnit creates a new instance for each test, so this runs before every test and sets
            // the culture on that test's thread.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("pt-BR");
        }

        [Fact]
        public void AmountsInWords()
        {
            Assert.Equal("cento e vinte e um", 121.ToExtense());
            Assert.Equal("cem", 100.ToExtense());
            // Each group of thousands is joined with "e", and the whole-number part is followed by
            // "reais" and the cents by "centavos".
            Assert.Equal("um milhão e duzentos e trinta e quatro mil e quinhentos e sessenta e sete reais e oitenta e nove centavos", 1234567.89m.ToExtense(DecimalExtenseType.Money));
            // A round million takes "de" before the currency word.
            Assert.Equal("dois milhões de reais", 2000000m.ToExtense(DecimalExtenseType.Money));
            // Singular forms are used for exactly one real and one centavo.
            Assert.Equal("um real e um centavo", 1.01m.ToExtense(DecimalExtenseType.Money));
            // The first extra word goes before a negative amount and the second after it.
            Assert.Equal("menos dois reais e cinquenta centavos negativo", (-2.5m).ToExtense(DecimalExtenseType.Money, "menos", "negativo"));
            // With a single extra word, that word is placed after the amount.
            Assert.Equal("dez reais negativo", (-10m).ToExtense(DecimalExtenseType.Money, "negativo"));
            // Number is the default type.
            Assert.Equal(3m.ToExtense(), 3m.ToExtense(DecimalExtenseType.Number));
            // Thousands are read with "um mil", not just "mil".
            Assert.Equal("um mil e duzentos e trinta e quatro", 1234.ToExtense());
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            // The money reading gives the same result under en-US.
            Assert.Equal("um real e um centavo", 1.01m.ToExtense(DecimalExtenseType.Money));
            Thread.CurrentThread.CurrentCulture = new CultureInfo("pt-BR");
        }

        [Theory]
        [InlineData(0)]
        [InlineData(-1)]
        [InlineData(1000000000000000)]
        public void AmountsInWordsOutOfBounds(decimal value)
        {
            // Zero, a negative amount given without sign words, and amounts of a quadrillion or
            // more all produce the message instead of words.
            Assert.Equal("valor não suportado.", value.ToExtense(DecimalExtenseType.Money));
        }

        [Fact]
        public void DecimalParts()
        {
            // The fraction comes back as the digits that were written, not as a count of
            // hundredths: .34 gives 34, .25 gives 25, and .5 gives 5 rather than 50.
            12.34m.ToIntParts(out int i, out int d);
            // This form keeps the fraction as a decimal below one.
            12.34m.ToIntFractParts(out int fi, out decimal fd);
            123456789.25m.ToLongParts(out long li, out long ld);
            Assert.Equal((12, 34), (i, d));
            Assert.Equal((12, 0.34m), (fi, fd));
            Assert.Equal((123456789L, 25L), (li, ld));
            5.25m.ToIntParts(out i, out d);
            7.5m.ToIntFractParts(out fi, out fd);
            9.5m.ToLongParts(out li, out ld);
            Assert.Equal((5, 25), (i, d));
            Assert.Equal((7, 0.5m), (fi, fd));
            Assert.Equal((9L, 5L), (li, ld));
            // The decimal point is a dot even though the culture is pt-BR.
            Assert.Equal("1234.5", 1234.5m.ToJSonEncoding());
            12m.ToIntFractParts(out fi, out fd);
            12m.ToLongParts(out li, out ld);
            // A whole number gives a zero fraction in both forms.
            Assert.Equal((12, 0m, 12L, 0L), (fi, fd, li, ld));
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            12.34m.ToIntParts(out i, out d);
            // The split does not depend on the culture's decimal separator.
            Assert.Equal((12, 34), (i, d));
            Thread.CurrentThread.CurrentCulture = new CultureInfo("pt-BR");
        }

        [Fact]
        public void CalculatorExpressions()
        {
            // After + or -, a percentage scales the number just before it: 200 + 10% = 200 × 1.10
            // = 220.
            Assert.Equal(220, ObjectExtensions.FromEvalExpression("200 + 10%"));
            Assert.Equal(180, ObjectExtensions.FromEvalExpression("200 - 10%"));
            // After *, it multiplies by the percentage itself: 200 × 0.10 = 20, and 5 × 0.10 =
            // 0.5.
            Assert.Equal(20, ObjectExtensions.FromEvalExpression("200 * 10%"));
            Assert.Equal(0.5m, ObjectExtensions.FromEvalExpression("5 * 10%"));
            // In pt-BR the comma is the decimal separator, and the sum is exact: 0.3, not a binary
            // floating-point result.
            Assert.Equal(0.3m, ObjectExtensions.FromEvalExpression("0,1 + 0,2"));
            // Each percentage applies only to its own term: 2.5 × 1.03 = 2.575, then 1.5 × 1.10 =
            // 1.65, and 2.575 + 1.65 = 4.225.
            Assert.Equal(4.225m, ObjectExtensions.FromEvalExpression("2,5 + 3% + 1,5 + 10%"));
            // Normal precedence: the multiplication happens before the addition.
            Assert.Equal(14, ObjectExtensions.FromEvalExpression("2 + 3 * 4"));
            // Text that is not arithmetic gives null instead of a result.
            Assert.Null(ObjectExtensions.FromEvalExpression("System.IO.File.Delete(\"x\")"));
            // A percentage with no number before it also gives null.
            Assert.Null(ObjectExtensions.FromEvalExpression("10%"));
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            // The comma is still read as a decimal point under en-US: 2.5 × 1.10 = 2.75.
            Assert.Equal(2.75m, ObjectExtensions.FromEvalExpression("2,5 + 10%"));
            Thread.CurrentThread.CurrentCulture = new CultureInfo("pt-BR");

            // If the expression cannot be evaluated, the failure is reported through the out
            // parameters: false, a message starting with "Error: ", and a null result.
            ObjectExtensions.EvalExpression("2 *", out bool compiled, out string message, out object result);
            Assert.False(compiled);
            Assert.StartsWith("Error: ", message);
            Assert.Null(result);
        }

        [Fact]
        public void Times()
        {
            // 3725 seconds = 1 h (3600) + 2 min (120) + 5 s.
            Assert.Equal("01:02:05", 3725.ToTime());
            // Four digits are read as hhmm, and the seconds are set to 00.
            Assert.Equal("01:02:00", "0102".ToTime());
            Assert.Equal("23:59:59", "235959".ToTime());
            // An hour of 25 is invalid, so the result is empty.
            Assert.Equal(string.Empty, "2560".ToTime());
            Assert.Equal(string.Empty, ((object)null).ToTime());
            // A fractional number of seconds throws a plain Exception.
            Assert.Throws<Exception>(() => 1.5m.ToTime());
            Assert.Equal(3725, "01:02:05".StringHourToSeconds());
            Assert.True("010205".IsTime());
            Assert.False("250000".IsTime());
        }

        [Fact]
        public void StringChecks()
        {
            // A number may start with a minus sign or a dot, but may contain only one dot and no
            // inner minus.
            Assert.True("-12.5".IsNumber());
            Assert.True(".5".IsNumber());
            Assert.False("1.2.3".IsNumber());
            Assert.False("1-2".IsNumber());
            Assert.False("12a".IsNumber());
            Assert.True("-12".IsInteger());
            Assert.False("1.0".IsInteger());
            // A natural number must be above zero, so "000" fails; a whole number allows zero.
            Assert.True("007".IsNaturalNumber());
            Assert.False("000".IsNaturalNumber());
            Assert.True("000".IsWholeNumber());
            Assert.True("3.5".IsPositiveNumber());
            Assert.False("-3.5".IsPositiveNumber());
            Assert.True("abcXYZ".IsAlpha());
            Assert.False("abc1".IsAlpha());
            Assert.True("abc1".IsAlphaNumeric());
            Assert.True("TGFudmluZXg=".IsBase64());
            // Without the padding "=" the text is not treated as valid Base64.
            Assert.False("TGFudmluZXg".IsBase64());
            Assert.True("15/11/1994".IsDate());
            // A day that does not exist in that month fails the check.
            Assert.False("31/02/1994".IsDate());
            Assert.True("15/11/1994 08:12".IsDateTime("dd/MM/yyyy HH:mm"));
            // Both ends of the range are included.
            Assert.True(5.Between(1, 5));
            Assert.False(6.Between(1, 5));
            Assert.True(3.In(1, 2, 3));
            Assert.False(4.In(1, 2, 3));
        }

        [Fact]
        public void StringConversions()
        {
            Assert.Equal(42, "42".ToInteger());
            // "true" converts to 1, and text that cannot be parsed converts to 0, with null also
            // giving 0.
            Assert.Equal(1, "true".ToInteger());
            Assert.Equal(0, "abc".ToInteger());
            Assert.Equal(0, ((string)null).ToInteger());
            Assert.Equal(1.5m, "1,5".ToDecimal());
            Assert.Equal(0m, "x".ToDecimal());
            // The JSON form always reads a comma as a thousands separator and a dot as the decimal
            // point, whatever the culture.
            Assert.Equal(1234.5m, "1,234.5".ToDecimalFromJSonEncoding());
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            Assert.Equal(1234.5m, "1,234.5".ToDecimalFromJSonEncoding());
            Thread.CurrentThread.CurrentCulture = new CultureInfo("pt-BR");
            Assert.Equal(2.25, "2,25".ToDouble());
            Assert.Equal(2.5f, "2,5".ToFloat());
            Assert.Equal((short)1, "true".ToInt16());
            Assert.Equal(9000000000L, "9000000000".ToInt64());
            Assert.True("TRUE".ToBool());
            // Only a true value in English, in any letter case, gives true; "sim" gives false.
            Assert.False("sim".ToBool());
            Assert.Equal(new DateTime(1994, 11, 15), "15/11/1994".ToDate());
            Assert.Null("ontem".ToDate());
            // The offset is applied to get UTC: 08:12:31 at -0300 becomes 11:12:31.
            Assert.Equal(new DateTime(1994, 11, 15, 11, 12, 31), "Tue, 15 Nov 1994 08:12:31 -0300".ToDateExact());
            // A two-digit year is accepted and 94 is read as 1994.
            Assert.Equal(new DateTime(1994, 11, 15, 8, 12, 0), "15 Nov 94 08:12 +0000".ToDateExact());
            Assert.Equal(new DateTime(1994, 11, 15, 8, 12, 31), "Tue, 15 Nov 1994 08:12:31 GMT".ToDateExact());
            // Only the RFC 822 patterns are tried, so a dd/MM/yyyy date gives null.
            Assert.Null("15/11/1994".ToDateExact());
        }

        [Fact]
        public void Encodings()
        {
            var file = Path.GetTempFileName();
            File.WriteAllText(file, "ção");
            Assert.Equal("w6fDo28=", "ção".ToBase64(Encoding.UTF8));
            Assert.Equal("ção", "w6fDo28=".FromBase64(Encoding.UTF8));
            // File.WriteAllText writes UTF-8 without a BOM, so the file's bytes encode to the same
            // Base64 as the string.
            Assert.Equal("w6fDo28=", file.FileToBase64());
            // A missing file gives an empty string instead of an exception.
            Assert.Equal(string.Empty, "/nao/existe".FileToBase64());
            Assert.Equal("a\\\"b\\/c\\u00e7", "a\"b/c\u00e7".ToJsonEncoding(true));
            Assert.Equal("a\"b/cç", "a\\\"b\\/c\\u00e7".FromJSonEncoding(true));
            Assert.Equal("c:\\\\x", "c:\\x".ToJsonEncoding());
            Assert.Equal("a\\\"b\\n", "a\"b\n".ToJsonEncoding());
            // All five XML entities are produced, including &apos;.
            Assert.Equal("&lt;a href=&quot;x&quot;&gt;&amp;&apos;", "<a href=\"x\">&'".ToXmlEncoding());
            // Non-ASCII characters become \'hex, and braces and backslashes are escaped.
            Assert.Equal("a\\'e7", "a\u00e7".ToRtfEncoding());
            Assert.Equal("\\{\\\\b\\}", "{\\b}".ToRtfEncoding());
            // URL encoding turns a space into +, while URI escaping turns it into %20.
            Assert.Equal("a+b%26c", "a b&c".ToUrlEncoding());
            Assert.Equal("a b&c", "a+b%26c".FromUrlEncoding());
            Assert.Equal("a%20b", "a b".ToUriEscape());
            Assert.Equal("a b", "a%20b".FromUriEscape());
            Assert.Equal("&lt;b&gt;", "<b>".ToHtmlEncoding());
            Assert.Equal("<b>", "&lt;b&gt;".FromHtmlEncoding());
        }

        [Fact]
        public void PhraseShaping()
        {
            Assert.Equal("Sao Joao", "São João".RemoveAccents());
            Assert.Equal("ola", "'o\"la'".RemoveQuotes());
            // With true, the line break is kept while the tab and the typographic quotes are
            // removed.
            Assert.Equal("ab\n", "«a\tb”\n".RemoveSymbols(true));
            Assert.Equal("Ola tudo bem", "Ola, tudo bem?!".RemovePunctuation());
            // Lowercases, removes accents and quotes, collapses runs of spaces and trims.
            Assert.Equal("nao sei o que e", "  Não  SEI 'o' que   é ".ToBotPhrase());
            // The result still has accents, so RemoveAccents is chained; hyphens and spaces become
            // underscores.
            Assert.Equal("bom_dia_joao", "Bom-dia, \"João\"!".ToSpeechPhrase().RemoveAccents());
            // Periods are kept, hyphens become spaces, and other punctuation is dropped.
            Assert.Equal("bom dia. tudo bem", "Bom-dia. Tudo  bem?".ToSynthesizerPhrase());
            Assert.Equal("a b", "  a    b ".ToSingleSpaces());
            // The rest of the word is lowercased.
            Assert.Equal("Lanvinex", "lANVINEX".ToUpperFirst());
            // Words of at most 2 letters, such as "de", stay lowercase.
            Assert.Equal("Nota de Venda", "nota de venda".ToUpperFirstLetterWord(2));
            Assert.Equal("ababab", "ab".Replicate(3));
            Assert.Equal("cba", "abc".Reverse());
            Assert.Matches("^[A-Z]{8}$", StringExtensions.Random(8));
            Assert.Equal("abc", " a b c ".TrimAll());
        }

        [Fact]
        public void SearchAndSlicing()
        {
            // The comparison is case-sensitive unless true is passed first.
            Assert.True("b".In("a", "b"));
            Assert.True("B".In(true, "a", "b"));
            Assert.False("B".In("a", "b"));
            Assert.True("lanvinex".ContainsIn("x", "vin"));
            // The out value reports which of the candidates matched.
            Assert.True("lanvinex".StartsWithIn(out string start, "x", "lan"));
            Assert.Equal("lan", start);
            Assert.True("lanvinex".EndsWithIn("nex"));
            // Returns the smallest index among the candidates that are found, and -1 if none is
            // found.
            Assert.Equal(2, "abcdef".MinorIndexOf("e", "c", "z"));
            Assert.Equal(-1, "abcdef".MinorIndexOf("z"));
            // The search starts after index 1, so it skips the "b" at 1 and finds the one at 4.
            Assert.Equal(4, "abcabc".IndexOfAfter("b", 1));
            Assert.Equal(("ab", "ef", "cd"), ("abcdef".Left(2), "abcdef".Right(2), "abcdef".Mid(2, 2)));
            Assert.Equal("def", "abcdef".SubstringLast(3));
            Assert.Equal("XYcdef", "abcdef".ReplaceIfStart("ab", "XY"));
            Assert.Equal("abcdXY", "abcdef".ReplaceIfEnd("ef", "XY"));
            // A trailing separator leaves an empty last item.
            Assert.Equal(new[] { "a", "b", "" }, "a::b::".Split("::"));
            // With true, blank entries are left out.
            Assert.Equal("a;c", new[] { "a", " ", "c" }.ToCsv(';', true));
            // The first occurrences are kept and the dropped duplicates are returned through
            // removed.
            Assert.Equal(new[] { "a", "b" }, new[] { "a", "b", "a" }.Distinct(out string[] removed));
            Assert.Equal(new[] { "a" }, removed);
            Assert.Equal(3, "banana".CountOccurrences('a'));
            Assert.Equal("ban", "banana".ToMaxLength(3));
            Assert.Equal("'x'", "x".Quoted());
        }

        [Fact]
        public void Paths()
        {
            var sep = Path.DirectorySeparatorChar;
            // A separator repeated at the joints is written only once, and a null part is skipped.
            Assert.Equal("a" + sep + "b" + sep + "c", PathExtensions.Concat("a", sep + "b" + sep, sep + "c", null));
            // The drive colon is dropped, backslashes become slashes and spaces become %20.
            Assert.Equal("C/Meus%20Docs/a%20b.txt", @"C:\Meus Docs\a b.txt".ToUri());
            // The first flag puts back the drive colon, and the second flag adds the \\ prefix of
            // a network path.
            Assert.Equal(@"C:\Meus Docs\a b.txt", "C/Meus%20Docs/a%20b.txt".FromUri(true, false));
            Assert.Equal(@"\\servidor\pasta", "servidor/pasta".FromUri(false, true));
            var file = PathExtensions.GetLocalAppUserFile("Lanvinex.Tests", "a.txt");
            Assert.True(Directory.Exists(Path.GetDirectoryName(file)));
            // An empty application name gives an empty path.
            Assert.Equal(string.Empty, PathExtensions.GetLocalAppUserFile("", "a.txt"));
            // The name is the prefix, then the current time as _yyyy_MM_dd_HH_mm_ss, then the
            // suffix and the extension.
            Assert.Matches(@"^nf_\d{4}_\d{2}_\d{2}_\d{2}_\d{2}_\d{2}_a\.xml$", PathExtensions.GetNowFileName("", "nf", "_a", "xml"));
        }

        private class Address
        {
            [System.ComponentModel.Description("Rua")]
            public string Street { get; set; }
        }

        private class Customer
        {
            public Address Address { get; set; }
        }

        [Fact]
        public void PropertyPaths()
        {
            var customer = new Customer { Address = new Address { Street = "Av. Brasil" } };

            // The captured variable customer is not part of the path.
            Assert.Equal("Address.Street", ExpressionExtensions.PropertyName(o => customer.Address.Street));
            Assert.Equal("Av. Brasil", ExpressionExtensions.PropertyValue(o => customer.Address.Street));
            var attributes = ExpressionExtensions.GetCustomAttributeByProperty(o => customer.Address.Street, typeof(System.ComponentModel.DescriptionAttribute));
            Assert.Equal("Rua", ((System.ComponentModel.DescriptionAttribute)attributes[0]).Description);
            // The second item is the path of the owning property.
            Assert.Equal("Address", attributes[1]);
        }

        [Fact]
        public void Images()
        {
            using (var bitmap = new Bitmap(2, 2))
            {
                bitmap.SetPixel(1, 0, Color.Blue);
                // Round-trips through PNG, so the exact pixel colour has to survive.
                var base64 = ImageExtensions.ImageToBase64(bitmap, ImageFormat.Png);
                using (var image = (Bitmap)ImageExtensions.Base64ToImage(base64))
                    Assert.Equal(Color.Blue.ToArgb(), image.GetPixel(1, 0).ToArgb());
            }
        }

        [Fact]
        public void CpuAndProcesses()
        {
            // Needs a sleep program on the PATH; it stays idle for 30 seconds.
            var sleep = Process.Start(new ProcessStartInfo("sleep", "30") { UseShellExecute = false });
            try
            {
                // Gives the process time to start before it is measured.
                Thread.Sleep(200);
                Assert.Equal(0, sleep.GetCpuUsage());
                Assert.True(sleep.WaitForCpuIdle(new ProcessExtensions.CpuIdleParams()));
                Assert.True(sleep.GetCpuUsageByName(new ProcessExtensions.CpuIdleParams()) >= 0);
                Assert.Contains(ProcessExtensions.GetProcessesByMainModuleFileName(sleep.MainModule.FileName), p => p.Id == sleep.Id);
            }
            finally
            {
                // Kills the process even when an assert fails, so it is not left running.
                sleep.Kill();
            }
        }
    }
}
