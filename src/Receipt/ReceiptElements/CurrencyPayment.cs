/*
 * Represents a payment in another currency in one of three forms, chosen by the constructor and
 * stored in paymentType as 1, 2 or 3. Each constructor fills only the fields its form needs and
 * leaves the rest at their defaults. SendToPrinter picks the matching printer call by paymentType.
 * Only form 3 writes a line to the receipt input file.
 */
using System;

namespace Receipt.ReceiptElements
{
    class CurrencyPayment : IReceiptElement
    {
        /// <summary>
        /// Form 1 passes the currency name and the exchange-rate string to the printer as they are,
        /// without code page conversion.
        /// </summary>
        public CurrencyPayment(string currencyName, string exchangeRate, int quantity, int subtotal, bool sendNow)
        {
            this.paymentType = 1;
            this.currencyName = currencyName;
            this.exchangeRate = exchangeRate;
            this.quantity = quantity;
            this.subtotal = subtotal;
            this.sendNow = sendNow;
        }

        /// <summary>
        /// Form 2 takes both amounts ready-made; the caller supplies the equivalent in the base
        /// currency and the change.
        /// </summary>
        public CurrencyPayment(UInt32 valueInAdditionalCurrency, UInt32 equivalentInBaseCurrency, int change, bool isChangeInAdditionalCurrency, bool sendNow)
        {
            this.paymentType = 2;
            this.valueInAdditionalCurrency = valueInAdditionalCurrency;
            this.equivalentInBaseCurrency = equivalentInBaseCurrency;
            this.change = change;
            this.isChangeInAdditionalCurrency = isChangeInAdditionalCurrency;
            this.sendNow = sendNow;
        }

        /// <summary>
        /// Form 3 derives the base-currency equivalent itself from the amount and the rate string.
        /// </summary>
        public CurrencyPayment(string currencyName, UInt32 valueInAdditionalCurrency, string exchangeRate, bool isChange = false)
        {
            this.paymentType = 3;
            this.currencyName = currencyName;
            this.valueInAdditionalCurrency = valueInAdditionalCurrency;
            this.exchangeRate = exchangeRate;
            this.isChange = isChange;
            // The exchange rate is read as it is sent to the printer, e.g. 100 at "4.25" or "4,25"
            // gives 425; an unparsable string throws here.
            this.equivalentInBaseCurrency = (UInt32)Math.Round(valueInAdditionalCurrency * SalesDocument.GetQuantityFromString(exchangeRate) / Math.Pow(10, SalesDocument.GetPrecisionFromString(exchangeRate)), 0, MidpointRounding.AwayFromZero);
        }

        public void SendToPrinter()
        {
            // paymentType has a private setter and only the constructors set it, so no other value
            // reaches this switch.
            switch (paymentType) {
                case 1:
                    ElzabdrModule.Elzabdr.CurrencyPayment1(currencyName, exchangeRate, quantity, subtotal, Convert.ToInt32(sendNow));
                    break;
                case 2:
                    ElzabdrModule.Elzabdr.CurrencyPayment2(valueInAdditionalCurrency, equivalentInBaseCurrency, change, Convert.ToInt32(isChangeInAdditionalCurrency), Convert.ToInt32(sendNow));
                    break;
                case 3:
                    // The rate goes to the printer as its digits and its decimal count, both
                    // parsed again from the string.
                    ElzabdrModule.Elzabdr.AdditionalCurrencyPayment(Convert.ToInt32(isChange), SalesDocument.ToCurrentCodePage(currencyName), valueInAdditionalCurrency, SalesDocument.GetQuantityFromString(exchangeRate), SalesDocument.GetPrecisionFromString(exchangeRate), equivalentInBaseCurrency);
                    break;
            }
        }

        public string GetReceiptInputFileLine()
        {
            // Forms 1 and 2 give an empty line.
            if(paymentType == 3)
            {
                // Currency "USD", amount 100 and rate "4.25" give "W\t3\tUSD\t100\t4.25".
                return "W\t3\t" + currencyName + "\t" + valueInAdditionalCurrency.ToString() + "\t" + exchangeRate;
            }

            return "";
        }

        public int paymentType { get; private set; }
        public string currencyName { get; private set; }
        public string exchangeRate {get; private set;}
        public int quantity { get; private set; }
        public int subtotal { get; private set; }
        public bool sendNow { get; private set; }
        public UInt32 valueInAdditionalCurrency { get; private set; }
        public UInt32 equivalentInBaseCurrency { get; private set; }
        public int change { get; private set; }
        public bool isChangeInAdditionalCurrency { get; private set; }
        public bool isChange { get; private set; }
    }
}
