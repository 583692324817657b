/*
 * Sends one payment entry to the printer with its number, its name converted to the printer's code
 * page, the paid amount and the change. It adds only an empty line to the receipt input file.
 */
namespace Receipt.ReceiptElements
{
    class FillPayment : IReceiptElement
    {
        public FillPayment(int number, string name, int payment, int change)
        {
            this.number = number;
            this.name = name;
            this.payment = payment;
            this.change = change;
        }

        public void SendToPrinter()
        {
            ElzabdrModule.Elzabdr.FillPayment(number, SalesDocument.ToCurrentCodePage(name), payment, change);
        }

        public string GetReceiptInputFileLine()
        {
            return "";
        }

        public int number { get; private set; }
        public string name { get; private set; }
        public int payment { get; private set; }
        public int change { get; private set; }
    }
}
