/*
 * Currencies in Service; None is last, so Money is the default.
 */
namespace Service
{
    public enum CurrencyTypes
    {
        Money,
        Stars,
        Crystals,
        None
    }
}
