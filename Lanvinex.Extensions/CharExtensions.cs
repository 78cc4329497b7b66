namespace Lanvinex.Extensions
{
    /// <summary>
    /// Each lookup is a linear scan. An empty list returns false, and a null array throws when the
    /// foreach starts.
    /// </summary>
    public static class CharExtensions
    {
        /// <summary>
        /// Determina se um caractere se encontra em uma lista de caracteres
        /// </summary>
        /// <param name="c">Caractere a ser comparado</param>
        /// <param name="values">Caracteres</param>
        /// <returns>TRUE - Encontrado; FALSE - Não encontrado</returns>
        public static bool In(this char c, params char[] values)
        {
            foreach (var value in values)
                if (c == value)
                    return true;
            return false;
        }
    }
}
