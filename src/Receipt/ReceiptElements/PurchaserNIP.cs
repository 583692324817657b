/*
 * Sends the purchaser's NIP to the printer in its code page and writes it unchanged after "N\t" in
 * the receipt input file.
 */
namespace Receipt.ReceiptElements
{
    internal class PurchaserNIP : IReceiptElement
    {
        public PurchaserNIP(string NIP)
        {
            this.NIP = NIP;
        }

        public string GetReceiptInputFileLine() => "N\t" + this.NIP;

        public void SendToPrinter()
        {
            ElzabdrModule.Elzabdr.ReceiptPurchaserNIP(SalesDocument.ToCurrentCodePage(this.NIP));
        }

        private string NIP;
    }
}
