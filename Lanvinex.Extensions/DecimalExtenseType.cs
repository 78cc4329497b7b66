/*
 * Selects whether ToExtense reads an amount as a number or as money.
 */
namespace Lanvinex.Extensions
{
    public enum DecimalExtenseType
    {
        Number,
        Money
    }
}
