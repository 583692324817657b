/*
 * Contract for a receipt element: send it to the printer, or get its input-file line as a string.
 */
namespace Receipt.ReceiptElements
{
    internal interface IReceiptElement
    {
        void SendToPrinter();

        string GetReceiptInputFileLine();
    }
}
