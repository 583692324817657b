/*
 * Holds one pharmacy receipt line with its prescription data, sends it to the printer and renders
 * it as an input-file line. MedicineValuationDocument and CompoundingMedicineValuationDocument
 * copy their name, quantity, precision, unit, tax rate, refunded value and prescription number
 * from it. SingleReceipt refuses it on a printer that is not a pharmacy printer.
 */
using System;

namespace Receipt.ReceiptElements
{
    class PharmacyReceiptItem : IReceiptElement
    {
        /// <summary>
        /// The prescription fields are left out: name "Syrup", tax 1, quantity 2000, price 899,
        /// unit "op" and precision 3 give "A+\tSyrup\t1\t2000\t899\top\t3".
        /// </summary>
        public string GetReceiptInputFileLine() => (isCorrection ? "A-\t" : "A+\t") + name + "\t" + taxRate.ToString() + "\t" + quantity.ToString() + "\t" + price.ToString() + "\t" + unit + "\t" + precision.ToString();

        public PharmacyReceiptItem(string name, int price, int quantity, bool isCorrection, int taxRate, int precision, string unit, string prescriptionKind, string prescriptionNumber, int itemValueAfterRefound, string itemValueReduction)
        {
            this.name = name;
            this.price = price;
            this.quantity = quantity;
            this.isCorrection = isCorrection;
            this.taxRate = taxRate;
            this.precision = precision;
            this.unit = unit;
            this.prescriptionKind = prescriptionKind;
            this.prescriptionNumber = prescriptionNumber;
            this.itemValueAfterRefound = itemValueAfterRefound;
            this.itemValueReduction = itemValueReduction;
        }

        public void SendToPrinter()
        {
            // The flag sent is 1 for a normal line and 0 for a correction. The prescription kind,
            // prescription number and reduction string are not converted to the code page.
            ElzabdrModule.Elzabdr.PharmacyReceiptItem(Convert.ToInt32(!isCorrection), SalesDocument.ToCurrentCodePage(name), taxRate, quantity, precision, SalesDocument.ToCurrentCodePage(unit), price, prescriptionKind, prescriptionNumber, itemValueAfterRefound, itemValueReduction);
        }

        public string name { get; private set; } 
        public int price { get; private set; }
        public int quantity { get; private set; } 
        public bool isCorrection { get; private set; } 
        public int taxRate { get; private set; } 
        public int additionalTextType { get; set; } 
        public int precision { get; private set; } 
        public string unit { get; private set; }
        public string prescriptionKind { get; private set; } 
        public string prescriptionNumber { get; private set; } 
        public int itemValueAfterRefound { get; private set; } 
        public string itemValueReduction { get; private set; } 
    }
}
