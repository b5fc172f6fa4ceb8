/*
 * Builds an immutable amount-and-currency pair from a JSON object, accepting the amount as either
 * a floating or integer number.
 */
using System.Collections.Generic;
using FullSerializer;

namespace PrivoTro.DragonFire
{
    public class Price
    {
        public float Amount { get; private set; }
        public Currency Currency { get; private set; }

        public Price(fsData json)
        {
            Dictionary<string, fsData> data = json.AsDictionary;

            // "Amount" is required because the dictionary indexer throws when the key is absent,
            // unlike the defaulted Currency.
            Amount = ParseAmount(data["Amount"]);
            Currency = JSONUtils.ParseEnum("Currency", data, Currency.Soft);    // Use Soft per default if missing.
        }

        private float ParseAmount(fsData json)
        {
            // Integer JSON amounts are read as Int64 and converted to float, so 5 becomes 5.0f.
            return json.IsDouble ? (float)json.AsDouble : json.AsInt64;
        }
    }
}
