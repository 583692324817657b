/*
 * Records an advance payment with tax rate, value and article name and sends it to the printer.
 * The printer call takes value before tax rate.
 */
namespace Receipt.ReceiptElements
{
    class AdvancePayment : IReceiptElement
    {
        public AdvancePayment(int taxRate, int value, string articleName)
        {
            this.taxRate = taxRate;
            this.value = value;
            this.articleName = articleName;
        }

        /// <summary>
        /// Tax rate 1, value 5000 and name "Deposit" give "X\t1\t5000\tDeposit".
        /// </summary>
        public string GetReceiptInputFileLine() => "X\t" + taxRate.ToString() + "\t" + value.ToString() + "\t" + articleName;

        public void SendToPrinter()
        {
            ElzabdrModule.Elzabdr.AdvancePayment(value, taxRate, SalesDocument.ToCurrentCodePage(articleName));
        }

        public int taxRate { get; private set; }
        public int value { get; private set; }
        public string articleName { get; private set; }
    }
}
