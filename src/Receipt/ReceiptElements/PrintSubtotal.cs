/*
 * Asks the printer to print the current subtotal. It adds only an empty input-file line.
 */
namespace Receipt.ReceiptElements
{
    internal class PrintSubtotal : IReceiptElement
    {
        public void SendToPrinter()
        {
            ElzabdrModule.Elzabdr.PrintSubtotal();
        }

        public string GetReceiptInputFileLine() => "";
    }
}
