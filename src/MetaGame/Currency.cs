/*
 * Holds an amount of one currency; the id is fixed after construction while the amount stays
 * writable.
 */
namespace MetaGame
{
    public class Currency
    {
        public Currency(CurrencyId currencyId, long amount)
        {
            Id = currencyId;
            Amount = amount;
        }

        public CurrencyId Id { get; private set; }
        public long Amount { get; set; }
    }
}
