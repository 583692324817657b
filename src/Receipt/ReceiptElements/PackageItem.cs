/*
 * Sends the sale or return of a package, identified either by number or by name. It renders itself
 * as an input-file line starting with "S" for a sale and "Z" otherwise.
 */
using System;

namespace Receipt.ReceiptElements
{
    internal class PackageItem : IReceiptElement
    {
        public PackageItem(bool isSell, int number, int quantity, int price)
        {
            this.isSell = isSell;
            this.price = price;
            this.quantity = quantity;
            this.number = number;
            // A null name selects the number form; the name constructor leaves number at 0.
            this.name = null;
        }

        public PackageItem(bool isSell, string name, int quantity, int price)
        {
            this.isSell = isSell;
            this.price = price;
            this.quantity = quantity;
            this.name = name;
        }

        public void SendToPrinter()
        {
            if (this.name == null)
            {
                // The flag is the inverse of isSell: 0 for a sale and 1 for a return.
                ElzabdrModule.Elzabdr.PackageItem(Convert.ToInt32(!isSell), number, quantity, price);
            }
            else
            {
                ElzabdrModule.Elzabdr.PackageItemWithName(Convert.ToInt32(!isSell), SalesDocument.ToCurrentCodePage(this.name), quantity, price);
            }
        }

        public string GetReceiptInputFileLine()
        {
            if (this.name == null)
            {
                // A sale of package 3 with quantity 2 and price 50 gives "S\t3\t2\t50".
                return (this.isSell ? "S\t" : "Z\t") + this.number.ToString() + "\t" + this.quantity.ToString() + "\t" + this.price.ToString();
            }
            else
            {
                // The name is written as given, without code page conversion.
                return (this.isSell ? "S\t" : "Z\t") + this.name + "\t" + this.quantity.ToString() + "\t" + this.price.ToString();
            }
        }

        public bool isSell { get; private set; }
        public int number { get; private set; }
        public int quantity { get; private set; }
        public int price { get; private set; }
        public string name { get; private set; }
    }
}
