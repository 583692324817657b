/*
 * Sends an extra text line to the printer in its code page. It adds only an empty line to the
 * receipt input file.
 */
namespace Receipt.ReceiptElements
{
    class AdditionalLine : IReceiptElement
    {
        public AdditionalLine(int number, string text)
        {
            this.number = number;
            this.text = text;
        }

        public AdditionalLine(string text)
        {
            this.number = null;
            this.text = text;
        }

        public void SendToPrinter()
        {
            // With a number, the text fills that numbered line. Without one, it is sent through
            // FillAdditionalReceiptLinesSTX with fixed remaining arguments.
            if(this.number != null)
            {
                ElzabdrModule.Elzabdr.FillLines(this.number.Value, SalesDocument.ToCurrentCodePage(this.text));
            }
            else
            {
                ElzabdrModule.Elzabdr.FillAdditionalReceiptLinesSTX(SalesDocument.ToCurrentCodePage(this.text), "", 0, 1, 0, 0);
            }
        }

        public string GetReceiptInputFileLine() => "";

        public int? number { get; private set; }
        public string text { get; private set; }
    }
}
