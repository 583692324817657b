/*
 * Holds a discount or surcharge given as an amount or a percentage and sends it to the printer. It
 * adds only an empty line to the receipt input file.
 */
using System;

namespace Receipt.ReceiptElements
{
    class DiscountSurcharge : IReceiptElement
    {
        public DiscountSurcharge(bool isDiscount, int amount, bool isPercentage = false, bool toSubtotal = false)
        {
            this.isDiscount = isDiscount;
            this.amount = amount;
            this.toSubtotal = toSubtotal;
            this.isPercentage = isPercentage;
        }

        public string GetReceiptInputFileLine() => "";

        public void SendToPrinter()
        {
            if(toSubtotal)
            {
            }
            else if(isPercentage)
            {
                // isDiscount is sent as 1 for a discount and 0 for a surcharge, and amount is read
                // as a percentage.
                ElzabdrModule.Elzabdr.PercentDiscountOrSurcharge(Convert.ToInt32(isDiscount), amount);
            }
            else
            {
                // The same flag is sent, but amount is read as an amount rather than a percentage.
                ElzabdrModule.Elzabdr.DiscountOrSurcharge(Convert.ToInt32(isDiscount), amount);
            }
        }

        public bool isDiscount { get; private set; }
        public bool isPercentage { get; private set; }
        public int amount { get; private set; }
        public bool toSubtotal { get; private set; }
    }
}
