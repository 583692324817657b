/*
 * Holds the text of one QR code in a non-fiscal printout and sends it, converted by
 * SalesDocument.ToCurrentCodePage, through Elzabdr.AddUniversalNonFiscalPrintoutQRCode.
 */
using Receipt.ElzabdrModule;
using Receipt;

namespace ElzabRemotePrinter.NonFiscalPrintoutElements
{
    class NonFiscalPrintoutQRCode : INonFiscalPrintoutElement
    {
        private string text;

        public NonFiscalPrintoutQRCode(string text)
        {
            this.text = text;
        }

        public void SendToPrinter()
        {
            Elzabdr.AddUniversalNonFiscalPrintoutQRCode(SalesDocument.ToCurrentCodePage(text));
        }


        public string GetReceiptInputFileLine()
        {
            return "";
        }


    }
}
