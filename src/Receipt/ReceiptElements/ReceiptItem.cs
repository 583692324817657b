/*
 * Holds one ordinary receipt line, sends it to the printer and renders it as an input-file line
 * beginning with "+" for a sale and "-" for a correction.
 */
using System;

namespace Receipt.ReceiptElements
{
    class ReceiptItem : IReceiptElement
    {
        /// <summary>
        /// The additional text type is appended only when nonzero. "Bread", tax 1, quantity 1000,
        /// price 450, unit "pcs" and precision 3 give "+\tBread\t1\t1000\t450\tpcs\t3", and type 2
        /// adds "\t2".
        /// </summary>
        public string GetReceiptInputFileLine() => (this.isCorrection ? "-\t" : "+\t") + this.name + "\t" + this.taxRate.ToString() + "\t" + this.quantity.ToString() + "\t" + this.price.ToString() + "\t" + this.unit + "\t" + this.precision.ToString() + ( this.additionalTextType != 0 ? ("\t" + this.additionalTextType.ToString()): string.Empty);

        public ReceiptItem(string name, int price, int quantity, bool isCorrection, int taxRate, int additionalTextTyp, int precision, string unit)
        {
            this.name = name;
            this.price = price;
            this.quantity = quantity;
            this.isCorrection = isCorrection;
            this.taxRate = taxRate;
            this.additionalTextType = additionalTextTyp;
            this.precision = precision;
            this.unit = unit;
        }

        public void SendToPrinter()
        {
            // The flag sent is the inverse of isCorrection, and the additional text type comes
            // before quantity in this call.
            ElzabdrModule.Elzabdr.ReceiptItemEx(Convert.ToInt32(!isCorrection), SalesDocument.ToCurrentCodePage(name), taxRate, additionalTextType, quantity, precision, SalesDocument.ToCurrentCodePage(unit), price);
        }

        public string name { get; private set; }
        public int price { get; private set; }
        public int quantity { get; private set; }
        public bool isCorrection { get; private set; }
        public int taxRate { get; private set; }
        public int additionalTextType { get; set; }
        public int precision { get; private set; }
        public string unit { get; private set; }
    }
}
