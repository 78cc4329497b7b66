namespace Lanvinex.Extensions
{
    /// <summary>
    /// The pattern list starts with the standard "r" format, then covers every mix of weekday,
    /// seconds and two- or four-digit year.
    /// </summary>
    public static class DateTimeExtensions
    {
        /// <summary>
        /// Formatos de data e hora da RFC 822 (com ou sem dia da semana e segundos, ano com 4 ou 2 dígitos)
        /// </summary>
        public static readonly string[] Rfc822DateTimePatterns =
        {
            "r",
            "ddd, d MMM yyyy HH:mm:ss zzz", "d MMM yyyy HH:mm:ss zzz",
            "ddd, d MMM yyyy HH:mm zzz", "d MMM yyyy HH:mm zzz",
            "ddd, d MMM yy HH:mm:ss zzz", "d MMM yy HH:mm:ss zzz",
            "ddd, d MMM yy HH:mm zzz", "d MMM yy HH:mm zzz"
        };
    }
}
